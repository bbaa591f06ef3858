#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies arrow style.
    /// The shape of an arrow with style ArrowStyle.Circle is a circle, whereas the shape of an arrow with style ArrowStyle.Losange is a square. The shape of the figure of an end arrow with style ArrowStyle.Many or ArrowStyle.One witch is deduced from the precedent definitions and the definition of an ArrowStyle.ManyOptional or ArrowStyle.OneOptional end arrow is a union of these definitions. The figure of an end arrow with style ArrowStyle.OneOrMany is the superposition of both ArrowStyle.Many and ArrowStyle.One records.
    /// </summary>
    public enum ArrowStyle
    {
        /// <summary>
        /// No arrow style.
        /// </summary>
        None,
        /// <summary>
        /// Circle arrow.
        /// </summary>
        Circle,
        /// <summary>
        /// Arrow.
        /// </summary>
        Arrow,
        /// <summary>
        /// Fork arrow.
        /// </summary>
        Fork,
        /// <summary>
        /// ClosedFork arrow.
        /// </summary>
        ClosedFork,
        /// <summary>
        /// Losange arrow.
        /// </summary>
        Losange,
        /// <summary>
        /// Many arrow (UML cardinality notation).
        /// </summary>
        Many,
        /// <summary>
        /// ManyOptional arrow (UML cardinality notation).
        /// </summary>
        ManyOptional,
        /// <summary>
        /// One arrow (UML cardinality notation).
        /// </summary>
        One,
        /// <summary>
        /// OneOptional arrow (UML cardinality notation).
        /// </summary>
        OneOptional,
        /// <summary>
        /// OneOrMany arrow (UML cardinality notation).
        /// </summary>
        OneOrMany,
        /// <summary>
        /// OpenedArrow arrow.
        /// </summary>
        OpenedArrow,
        /// <summary>
        /// HalfArrow arrow.
        /// </summary>
        HalfArrow,
        /// <summary>
        /// OpenedHalfArrow arrow.
        /// </summary>
        OpenedHalfArrow
    }
}
