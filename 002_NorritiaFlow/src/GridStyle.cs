#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies style of the grid referred to by Graph.Grid attribute.
    /// </summary>
    public enum GridStyle
    {
        /// <summary>
        /// The grid is constituted of pixels.
        /// </summary>
        Pixels = 0,
        /// <summary>
        /// The grid is constituted of lines.
        /// </summary>
        Lines = 1,
        /// <summary>
        /// The grid is constituted of dotted lines.
        /// </summary>
        DottedLines = 2
    }
}
