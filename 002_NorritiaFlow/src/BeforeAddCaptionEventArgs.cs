using System;
using System.Drawing;
using System.ComponentModel;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument object used by
	/// <see cref="FlowLayoutControl.BeforeAddCaption">BeforeAddCaption</see> and
	/// <see cref="FlowLayoutControl.BeforeAddCaptionSingleRow">BeforeAddCaptionSingleRow</see>
	/// events.
	/// </summary>
	public class BeforeAddCaptionEventArgs : EventArgs
	{
	    private RectangleF rect;
		private CancelEventArgs cancel;
		/// <summary>
		/// Constructor
		/// </summary>
		public BeforeAddCaptionEventArgs(RectangleF rectangle)
		{
			// Rebuilt from Location and Size. RectangleF is a struct, so this field is a separate
			// value that handlers edit and the raiser reads back.
			rect = new RectangleF(rectangle.Location, rectangle.Size);
			// Starts not cancelled, so the caption is added unless a handler sets Cancel.Cancel to
			// true.
			Cancel = new CancelEventArgs(false);
		}
		/// <summary>
		/// Location and Size for new Caption.
		/// </summary>
		public RectangleF Rect
		{
			get
			{
				return rect;
			}
			set
			{
				rect = value;
			}
		}

		/// <summary>
		/// Location for new Caption
		/// </summary>
		public PointF Location
		{
			get
			{
				return rect.Location;
			}
			set
			{
				// rect is a struct field, so this changes the stored Location in place and keeps
				// Size; changing a copy would be lost.
				rect.Location = value;
			}
		}

		/// <summary>
		/// Size for new Caption
		/// </summary>
		public SizeF Size
		{
			get
			{
				return rect.Size;
			}
			set
			{
				rect.Size = value;
			}
		}

		/// <summary>
		/// Set Cancel.Cancel = true if you don't want to add Caption.
		/// </summary>
		public CancelEventArgs Cancel
		{
			get
			{
				return cancel;
			}
			// The setter can swap in another CancelEventArgs, or null, which the raiser would then
			// read in place of the default.
			set
			{
				cancel = value;
			}
		}
	}
}
