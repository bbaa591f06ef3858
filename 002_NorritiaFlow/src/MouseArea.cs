#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines areas of cursor in nodes and links.
    /// </summary>
    public enum MouseArea
    {
        /// <summary>
        /// Outside area of item.
        /// </summary>
        OutSide,
        /// <summary>
        /// Left-up handle of node.
        /// </summary>
        LeftUpSquare,
        /// <summary>
        /// Up handle of node.
        /// </summary>
        UpSquare,
        /// <summary>
        /// Right-up handle of node.
        /// </summary>
        RightUpSquare,
        /// <summary>
        /// Left handle of node.
        /// </summary>
        LeftSquare,
        /// <summary>
        /// Right handle of node.
        /// </summary>
        RightSquare,
        /// <summary>
        /// Left-down handle of node.
        /// </summary>
        LeftDownSquare,
        /// <summary>
        /// Down handle of node.
        /// </summary>
        DownSquare,
        /// <summary>
        /// Right-down handle of node.
        /// </summary>
        RightDownSquare,
        /// <summary>
        /// Right-down handle of node for resizing or a handle of link extremity.
        /// </summary>
        StretchSquare,
        /// <summary>
        /// Square-shaped handle of link (corresponds to a stretchable handle at middle of the link length).
        /// </summary>
        LinkSquare,
        /// <summary>
        /// Area between the selection frame (designed by the 8 black handles with -1 color) around a selected node and the node itself.
        /// </summary>
        NodeDragFrame,
        /// <summary>
        /// Area of a selected link (a selected link has one handle per line segment in its bending points).
        /// </summary>
        Link,
        /// <summary>
        /// Area in the body of a node.
        /// </summary>
        Node
    }
}
