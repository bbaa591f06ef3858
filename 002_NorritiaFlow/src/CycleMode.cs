#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies cycle detection mode when methods AddCycle() or AddDirectedCycle() are called.
    /// </summary>
    public enum CycleMode
    {
        /// <summary>
        /// Cycle allowed, no exception raised in case of cycle creation.
        /// </summary>
        CycleAllowed = 0,
        /// <summary>
        /// No cycle allowed, exception raised in case of cycle creation.
        /// </summary>
        NoCycle = 1,
        /// <summary>
        /// No directed cycle allowed, exception raised in case of directed cycle creation.
        /// </summary>
        NoDirectedCycle = 2
    }
}
