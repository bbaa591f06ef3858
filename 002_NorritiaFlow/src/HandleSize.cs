#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines value of handle size.
    /// </summary>
    public enum HandleSize
    {
        /// <summary>
        /// Small-size handle.
        /// </summary>
        Small = 0,
        /// <summary>
        /// Medium-size handle.
        /// </summary>
        Medium = 1,
        /// <summary>
        /// Large-size handle.
        /// </summary>
        Large = 2
    }
}
