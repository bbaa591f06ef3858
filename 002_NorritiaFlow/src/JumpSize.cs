#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines the size of jump when using AddFlow.DrawJump = Jump.Arc.
    /// </summary>
    public enum JumpSize
    {
        /// <summary>
        /// Small jump.
        /// </summary>
        Small = 0,
        /// <summary>
        /// Medium jump.
        /// </summary>
        Medium = 1,
        /// <summary>
        /// Large jump.
        /// </summary>
        Large = 2
    }
}
