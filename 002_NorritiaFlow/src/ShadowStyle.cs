#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the style of the shadow of a node.
    /// </summary>
    public enum ShadowStyle
    {
        /// <summary>
        /// No shadow.
        /// </summary>
        None,
        /// <summary>
        /// The light is assumed to be on the left-up of the node shape.
        /// </summary>
        RightBottom,
        /// <summary>
        /// The light is assumed to be on the left-bottom of the node shape.
        /// </summary>
        RightTop,
        /// <summary>
        /// The light is assumed to be on the right-bottom of the node shape.
        /// </summary>
        LeftTop,
        /// <summary>
        /// The light is assumed to be on the right-up of the node shape.
        /// </summary>
        LeftBottom
    }
}
