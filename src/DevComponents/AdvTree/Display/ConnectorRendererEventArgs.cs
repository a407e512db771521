namespace DevComponents.AdvTree.Display
{
    using DevComponents.DotNetBar;
    using System;
    using System.Drawing;

    /// <summary>
    /// Event data passed to a connector renderer; every field is public and mutable, so handlers
    /// can read or replace any of them before drawing.
    /// </summary>
    public class ConnectorRendererEventArgs : EventArgs
    {
        public bool LinkConnector;
        /// <summary>
        /// Starts as Point.Empty, a zero shift, unless a caller sets it.
        /// </summary>
        public System.Drawing.Point Offset = System.Drawing.Point.Empty;

        public DevComponents.AdvTree.Display.Node FromNode;
        public DevComponents.DotNetBar.ElementStyle StyleFromNode;
        public DevComponents.AdvTree.Display.Node ToNode;
        public DevComponents.DotNetBar.ElementStyle StyleToNode;
        public System.Drawing.Graphics Graphics;
        public bool IsRootNode;
        public DevComponents.AdvTree.Display.NodeConnector NodeConnector;
        public ConnectorPointsCollection ConnectorPoints;
        // Methods
        public ConnectorRendererEventArgs() { }
    }
}
