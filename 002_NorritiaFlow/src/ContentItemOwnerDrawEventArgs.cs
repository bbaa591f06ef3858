using System;
using System.Drawing;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.ContentItemOwnerDraw">ContentItemOwnerDraw</see> event.
	/// </summary>
	public class ContentItemOwnerDrawEventArgs : EventArgs
	{
	    private Graphics graphics;
	    private ContentItem contentItem;
	    private ContentItemDrawFlags flags;
		/// <summary>
		/// Constructor
		/// </summary>
		public ContentItemOwnerDrawEventArgs(ContentItem contentItem, Graphics graphics)
		{
			this.ContentItem = contentItem;
			Graphics = graphics;
			// Defaults to All, so everything is drawn unless a handler clears flags for parts it
			// painted itself.
			Flags = ContentItemDrawFlags.All;
		}
		/// <summary>
		/// Graphics object used to draw.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return graphics;
			}
			// Graphics and item are fixed by the library; handlers draw with this Graphics but
			// cannot replace it.
			internal set
			{
				graphics = value;
			}
		}
		/// <summary>
		/// Content item that is being drawn.
		/// </summary>
		public ContentItem ContentItem
		{
			get
			{
				return contentItem;
			}
			internal set
			{
				contentItem = value;
			}
		}

		/// <summary>
		/// Flags what is currently being painted, see <see cref="ContentItemDrawFlags"/> enum.
		/// Use it to determine what has to be painted.
		/// </summary>
		public ContentItemDrawFlags Flags
		{
			get
			{
				return flags;
			}
			// Public so handlers can narrow what is still drawn, for example by removing flags for
			// parts they handled.
			set
			{
				flags = value;
			}
		}

	}
}
