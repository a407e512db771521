namespace DevComponents.AdvTree.Display
{
    using System.Collections.ObjectModel;
    using System.Drawing;

    public class Node
    {
    }

    public class NodeConnector
    {
    }

    /// <summary>
    /// The points that a connector passes through, in drawing order.
    /// </summary>
    public class ConnectorPointsCollection : Collection<Point>
    {
    }
}
