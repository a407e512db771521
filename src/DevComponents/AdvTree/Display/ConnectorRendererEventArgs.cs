/*
 * Carries what is needed to draw one connector between two nodes, as public fields that the caller
 * sets after the empty constructor.
 */
namespace DevComponents.AdvTree.Display
{
    using DevComponents.DotNetBar;
    using System;
    using System.Drawing;

    public class ConnectorRendererEventArgs : EventArgs
    {
        public bool LinkConnector;
        /// <summary>
        /// Starts at Point.Empty, so nothing is shifted unless a caller assigns an offset.
        /// </summary>
        public Point Offset = Point.Empty;

        public Node FromNode;
        public ElementStyle StyleFromNode;
        public Node ToNode;
        public ElementStyle StyleToNode;
        public Graphics Graphics;
        public bool IsRootNode;
        public NodeConnector NodeConnector;
        public ConnectorPointsCollection ConnectorPoints;
        public ConnectorRendererEventArgs() { }
    }
}
