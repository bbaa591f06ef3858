#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Indicates what part of an item should be drawn when using the Item.Draw method (in particular the overrided one).
    /// </summary>
    public enum DrawFlags
    {
        /// <summary>
        /// Displays nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Displays all the item.
        /// </summary>
        All = 1
    }
}
