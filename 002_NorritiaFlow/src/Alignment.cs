#region Using directives

using System.Drawing;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the alignment of text inside a Node. Alignment is defined relatively to the edges of the Node.
    /// Alignment must not be mistaken with the one of SFormatFlags of the StringFormat attribute provided by .Net
    /// framework (see MSDN).
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Alignment-left-top.
        /// </summary>
        LeftJustifyTOP,
        /// <summary>
        /// Alignment-left-middle.
        /// </summary>
        LeftJustifyMIDDLE,
        /// <summary>
        /// Alignment-left-bottom.
        /// </summary>
        LeftJustifyBOTTOM,
        /// <summary>
        /// Alignment-right-top.
        /// </summary>
        RightJustifyTOP,
        /// <summary>
        /// Alignment-right-middle.
        /// </summary>
        RightJustifyMIDDLE,
        /// <summary>
        /// Alignment-right-bottom.
        /// </summary>
        RightJustifyBOTTOM,
        /// <summary>
        /// Alignment-center-top.
        /// </summary>
        CenterTOP,
        /// <summary>
        /// Alignment-center-middle.
        /// </summary>
        CenterMIDDLE,
        /// <summary>
        /// Alignment-center-bottom.
        /// </summary>
        CenterBOTTOM
    }
}
