#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Indicates what part of a node should be drawn when using the Item.Draw method (in particular the overrided one).
    /// </summary>
    public enum NodeDrawFlags
    {
        /// <summary>
        /// Displays only shape.
        /// </summary>
        Shape = 1,
        /// <summary>
        /// Displays only filling color.
        /// </summary>
        Fill = 2,
        /// <summary>
        /// Displays only text.
        /// </summary>
        Text = 4,
        /// <summary>
        /// Displays only image.
        /// </summary>
        Image = 8,
        /// <summary>
        /// Displays only shadow.
        /// </summary>
        Shadow = 16,
        /// <summary>
        /// Displays nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Displays all the node.
        /// </summary>
        All = Shape + Fill + Text + Image + Shadow
    }
}
