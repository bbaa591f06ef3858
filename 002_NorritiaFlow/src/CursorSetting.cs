#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies display of cursor.
    /// </summary>
    public enum CursorSetting
    {
        /// <summary>
        /// No display.
        /// </summary>
        None,
        /// <summary>
        /// (Default) The cursor is displayed with a simple double arrow during the second click.
        /// </summary>
        Resize,
        /// <summary>
        /// The cursor is displayed with a great double arrow during the second click. Moving element is also possible.
        /// </summary>
        ResizeAndDrag,
        /// <summary>
        /// The cursor is displayed with a different symbol depending on the element.
        /// </summary>
        All
    }
}
