using System;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.AfterRemoveCaption">AfterRemoveCaption</see> event.
	/// </summary>
	public class AfterRemoveCaptionEventArgs : EventArgs
	{
	    private Caption caption;
		/// <summary>
		/// Constructor
		/// </summary>
		public AfterRemoveCaptionEventArgs(Caption caption)
		{
			// Stored as passed with no null check; the caption is already removed when handlers
			// see it.
			this.Caption = caption;
		}
		
		/// <summary>
		/// Caption that was removed.
		/// </summary>
		public Caption Caption
		{
			get
			{
				return caption;
			}
			// Only the library can set the caption, so it stays the one that was removed.
			internal set
			{
				caption = value;
			}
		}
	}
}
