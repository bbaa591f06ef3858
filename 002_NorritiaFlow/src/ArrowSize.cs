#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the size of an ArrowStyle. Size is defined relatively to the link width.
	/// Some arrows do not use this attribute.
    /// </summary>
    public enum ArrowSize
    {
        /// <summary>
        /// Very small size. This size leads to an arrow which length is equal to the link width.
        /// </summary>
        VerySmall,
        /// <summary>
        /// Small size. This size leads to an arrow which length is equal to 3 x the link width.
        /// </summary>
        Small,
        /// <summary>
        /// Medium size. This size leads to an arrow which length is equal to 6 x the link width.
        /// </summary>
        Medium,
        /// <summary>
        /// Large size. This size leads to an arrow which length is equal to 9 x the link width.
        /// </summary>
        Large
    }
}
