#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the width of the selection area.
    /// </summary>
    public enum LinkSelectionAreaWidth
    {
        /// <summary>
        /// Very small width.
        /// </summary>
        VerySmall,
        /// <summary>
        /// Small width.
        /// </summary>
        Small,
        /// <summary>
        /// Medium width.
        /// </summary>
        Medium,
        /// <summary>
        /// Large width.
        /// </summary>
        Large
    }
}
