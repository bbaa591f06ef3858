#region Using directives

using System.Windows.Forms;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines the mouse-action performed on the Panel.
    /// </summary>
    public enum MouseAction
    {
        /// <summary>
        /// Mouse live editing in drawing rectangle mode.
        /// </summary>
        DrawRectangle,
        /// <summary>
        /// Mouse uses default behavior.
        /// </summary>
        None,
        /// <summary>
        /// Mouse live editing in selection mode. Mouse left button allows area selection. Mouse right button zooms in area of selection (ZoomBegin method selects this mode).
        /// </summary>
        Selection,
        /// <summary>
        /// Mouse live editing in selection mode. The mouse cursor shapes is chosen as a magnifying glass. Mouse left button allows anisometric zoom in. Mouse right button allows anisometric zoom out.
        /// </summary>
        Selection2,
        /// <summary>
        /// Mouse live editing in zoom mode mode. Mouse left button allows anisometric zoom in. Mouse right button allows anisometric zoom out.
        /// </summary>
        Zoom,
        /// <summary>
        /// Mouse live editing in zoom mode mode. Mouse left button allows isometric zoom in. Mouse right button allows isometric zoom out.
        /// </summary>
        ZoomIsotropic
    }
}
