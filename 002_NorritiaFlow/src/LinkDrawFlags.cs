#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Indicates what part of a link should be drawn when using the Item.Draw method (in particular the overrided one).
    /// </summary>
    public enum LinkDrawFlags
    {
        /// <summary>
        /// Displays only shape.
        /// </summary>
        Shape = 1,
        /// <summary>
        /// Displays only arrows.
        /// </summary>
        Arrows = 2,
        /// <summary>
        /// Displays only texts.
        /// </summary>
        Text = 4,
        /// <summary>
        /// Displays nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Displays all the link.
        /// </summary>
        All = Shape + Arrows + Text
    }
}
