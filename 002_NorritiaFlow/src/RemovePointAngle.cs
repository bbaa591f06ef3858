#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines if a bending point is removed if the line is straight around this point.
    /// </summary>
    public enum RemovePointAngle
    {
        /// <summary>
        /// Line bending points are not removed even if the line is straight.
        /// </summary>
        None,
        /// <summary>
        /// Remove a bending point if the link is straight enough. This value implies a strong link length shrink but a flexible reshaping.
        /// </summary>
        Small,
        /// <summary>
        /// Remove a bending point if the link is straight. This value implies a strong length shrink but a less flexible reshaping.
        /// </summary>
        Medium,
        /// <summary>
        /// Remove a bending point if the link is rather straight. This value implies a low length shrink but a rigid reshaping.
        /// </summary>
        Large
    }
}
