#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Size of rounded corners of a node rectangle shape.
    /// </summary>
    public enum RoundedCornerSize
    {
        /// <summary>
        /// Small size.
        /// </summary>
        Small = 0,
        /// <summary>
        /// Medium size.
        /// </summary>
        Medium = 1,
        /// <summary>
        /// Large size.
        /// </summary>
        Large = 2
    }
}
