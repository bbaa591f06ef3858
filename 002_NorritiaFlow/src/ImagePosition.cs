#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines the position of image into a node.
    /// </summary>
    public enum ImagePosition
    {
        /// <summary>
        /// Image on the left-up corner.
        /// </summary>
        LeftTop,
        /// <summary>
        /// Image on the left-middle.
        /// </summary>
        LeftMiddle,
        /// <summary>
        /// Image on the left-bottom.
        /// </summary>
        LeftBottom,
        /// <summary>
        /// Image on the right-up corner.
        /// </summary>
        RightTop,
        /// <summary>
        /// Image on the right-middle.
        /// </summary>
        RightMiddle,
        /// <summary>
        /// Image on the right-bottom corner.
        /// </summary>
        RightBottom,
        /// <summary>
        /// Image on the middle-up.
        /// </summary>
        CenterTop,
        /// <summary>
        /// Image at the center of the node. If at the same time some text is displayed, the image will be displayed in the background of the node and the text on the foreground.
        /// </summary>
        CenterMiddle,
        /// <summary>
        /// Image on the middle-bottom.
        /// </summary>
        CenterBottom,
        /// <summary>
        /// Position of the image relative to text conforming to ImageTextAlign attribute value.
        /// </summary>
        RelativeToText,
        /// <summary>
        /// Position of the image defined by ImagePos attribute.
        /// </summary>
        Custom
    }
}
