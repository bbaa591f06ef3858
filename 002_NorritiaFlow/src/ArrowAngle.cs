#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the angle of an ArrowStyle. Angle is defined relatively to the vector representing the Link at the Node connection.
	/// Some arrows do not use this attribute.
    /// </summary>
    public enum ArrowAngle
    {
        /// <summary>
        /// Angle of 15 degrees.
        /// </summary>
        deg15,
        /// <summary>
        /// Angle of 30 degrees.
        /// </summary>
        deg30,
        /// <summary>
        /// Angle of 45 degrees.
        /// </summary>
        deg45
    }
}
