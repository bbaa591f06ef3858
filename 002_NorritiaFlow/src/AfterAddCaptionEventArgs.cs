using System;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.AfterAddCaption">AfterAddCaption</see> event.
	/// </summary>
	public class AfterAddCaptionEventArgs : EventArgs
	{
	    private Caption caption;
		/// <summary>
		/// Constructor
		/// </summary>
		public AfterAddCaptionEventArgs(Caption caption)
		{
			// The caption is stored as passed; null is not checked, so handlers should not assume
			// a value.
			this.Caption = caption;
		}
		/// <summary>
		/// Caption object that was added.
		/// </summary>
		public Caption Caption
		{
			get
			{
				return caption;
			}
			// Only the library can replace the caption, so handlers see the added caption and
			// cannot swap it.
			internal set
			{
				caption = value;
			}
		}

	}
}
