#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines how to cross intersecting lines.
    /// </summary>
    public enum Jump
    {
        /// <summary>
        /// No jump pattern aspect for intersecting lines.
        /// </summary>
        None,
        /// <summary>
        /// Jump pattern as a arc over first link specified in Links collection passed as arguments of AddFlow.SetJump method when this method is called with
		/// <![CDATA[(true, true, links)]]> parameters.
        /// </summary>
        Arc,
        /// <summary>
        /// Jump pattern as a break in the link specified in Links collection passed as arguments of AddFlow.SetJump method when this method is called with
		/// <![CDATA[(true, true, links)]]> parameters.
        /// </summary>
        Break
    }
}
