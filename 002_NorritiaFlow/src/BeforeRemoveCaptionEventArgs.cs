using System;
using System.ComponentModel;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.BeforeRemoveCaption">BeforeRemoveCaption</see> event.
	/// </summary>
	public class BeforeRemoveCaptionEventArgs : EventArgs
	{
	    private Caption caption;
	    private CancelEventArgs cancel;
		/// <summary>
		/// Constructor
		/// </summary>
		public BeforeRemoveCaptionEventArgs(Caption caption)
		{
			// Cancel is set first and starts false, so removal goes ahead unless a handler changes
			// it.
			Cancel = new CancelEventArgs(false);
			this.Caption = caption;
		}
		/// <summary>
		/// Caption that will be removed, but you can cancel this with
		/// Cancel.Cancel = true.
		/// </summary>
		public Caption Caption
		{
			get
			{
				return caption;
			}
			// Internal, so handlers cannot point the event at a different caption to remove.
			internal set
			{
				caption = value;
			}
		}
		/// <summary>
		/// Used to cancel removal of caption. Set Cancel.Cancel = true if you don't want to
		/// remove caption.
		/// </summary>
		public CancelEventArgs Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}

	}
}
