using System;
using System.ComponentModel;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.SelectedLinkStretching">SelectedLinkStretching</see> event.
	/// </summary>
    public class SelectedLinkStretchingEventArgs : EventArgs
    {
		private Link link;
		private CancelEventArgs cancel;
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectedLinkStretchingEventArgs(Link link)
        {
            // The link is stored as passed, without a null check.
            this.Link = link;
            // Starts false, so stretching goes ahead unless a handler sets Cancel.Cancel to true.
            Cancel = new CancelEventArgs(false);
        }
        /// <summary>
        /// Link that is going to be stretched
        /// </summary>
        public Link Link
        {
			get
			{
				return link;
			}
			// Internal so handlers can read the link being stretched but not change which one.
			internal set
			{
				link = value;
			}
        }

        /// <summary>
        /// Set Cancel.Cancel = true if you don't want to stretch the link.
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
