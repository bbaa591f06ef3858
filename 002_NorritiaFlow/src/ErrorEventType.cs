#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies error type when Graph.LinkCheck event occurs.
    /// </summary>
    public enum ErrorEventType
    {
        /// <summary>
        /// Cycle detected.
        /// </summary>
        CycleError,
        /// <summary>
        /// Directed cycle detected.
        /// </summary>
        DirectedCycleError,
        /// <summary>
        /// Multilink detected.
        /// </summary>
        MultilinkError,
        /// <summary>
        /// Reflexive link detected.
        /// </summary>
        ReflexiveError,
        /// <summary>
        /// Incoming link detected.
        /// </summary>
        IncomingLinkError,
        /// <summary>
        /// Outgoing link detected.
        /// </summary>
        OutgoingLinkError
    }
}
