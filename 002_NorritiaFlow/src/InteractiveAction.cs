#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the type of interactive action when such an action occurs with a mouse cursor.
    /// </summary>
    public enum InteractiveAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        None,
        /// <summary>
        /// Mouse on node.
        /// </summary>
        Node,
        /// <summary>
        /// Mouse on link.
        /// </summary>
        Link,
        /// <summary>
        /// Node dragging.
        /// </summary>
        Drag,
        /// <summary>
        /// Node resizing.
        /// </summary>
        Size,
        /// <summary>
        /// Link stretching.
        /// </summary>
        Stretch,
        /// <summary>
        /// Link selection.
        /// </summary>
        Select
    }
}
