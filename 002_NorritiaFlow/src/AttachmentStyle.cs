#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the style of the live link attachment that occurs when detection the mouse is performed at the end of a datalink during editing.
    /// </summary>
    public enum AttachmentStyle
    {
        /// <summary>
        /// Attachment inhibited.
        /// </summary>
        None,
        /// <summary>
        /// Attachment to the linked item (node or link).
        /// </summary>
        Item,
        /// <summary>
        /// Attachment only to the linked node.
        /// </summary>
        OriginNode,
        /// <summary>
        /// Attachment only to the linked node.
        /// </summary>
        DestinationNode
    }
}
