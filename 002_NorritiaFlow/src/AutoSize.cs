#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies automatic resizing.
    /// </summary>
    public enum AutoSize
    {
        /// <summary>
        /// No automatic resizing.
        /// </summary>
        None,
        /// <summary>
        /// The actual size is determined by the size of the image included in the node.
        /// </summary>
        ImageToNode,
        /// <summary>
        /// The actual size of the image is determined by the size of the node.
        /// </summary>
        NodeToImage,
        /// <summary>
        /// The actual size is determined by the text contained in the node.
        /// </summary>
        NodeToText,
        /// <summary>
        /// The actual size is determined by the text contained in the node. Modification of the Width
	    /// attribute by this function is done with a deduction equal to the sum of the right and left
	    /// margins.
        /// </summary>
        NodeToTextHorz,
        /// <summary>
        /// The actual size is determined by the text contained in the node. Modification of the Height
	    /// attribute by this function is done with a deduction equal to the sum of the top and buttom
	    /// margins.
        /// </summary>
        NodeToTextVert
    }
}
