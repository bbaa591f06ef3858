#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies mouse-live behavior for the user allowing the mouse to easily find the adequate hotspot to: create a new node, move an existing node, interact with another one.
    /// </summary>
    public enum LinkCreationMode
    {
        /// <summary>
        /// (Default) With this behavior, the mouse can create a link between two nodes using the entire node surface to create a live link. Starting from a node, the selection of the other node is given priority if the mouse pointer is within its boundaries. If not, a new node is created.
        /// </summary>
        AllNodeArea,
        /// <summary>
        /// With this behavior, the node connection-points occupy the entire node surface but a center zone is left available. To create a link between existing nodes, it requires the mouse is moved in the node circular periphery. To move a node, it requires the mouse is moved in the center zone. The other nodes do not appear to be connectable except if the mouse pointer is moved back within the source peripheral frame.
        /// </summary>
        MiddleHandle
    }
}
