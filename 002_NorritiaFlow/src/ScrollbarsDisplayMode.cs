#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the behavior of the scrollbars that are displayed when AutoScroll is enabled.
    /// </summary>
    public enum ScrollbarsDisplayMode
    {
        /// <summary>
        /// (Default) A scrollable surface is built around the client area of the panel control. The diagram is drawn on the left-up corner and the scrollbars are displayed only if parts of the diagram are drawn outside the visible part of the control.
        /// </summary>
        AddControlSize,
        /// <summary>
        /// A scrollable surface is built around the area covered by items (including margin specified by ScrollableControl.AutoScrollMargin attribute. The diagram is drawn in this area and scrollbars are displayed accordingly.
        /// </summary>
        SizeOfDiagramOnly
    }
}
