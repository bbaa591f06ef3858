using System;
using System.ComponentModel;

namespace Norritia.Flow
{
	/// <summary>
	/// Event argument class of
	/// <see cref="FlowLayoutControl.SelectedItemsLayouting"/> event.
	/// </summary>
    public class SelectedItemsLayoutingEventArgs : EventArgs
    {
		private CancelEventArgs cancel;
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectedItemsLayoutingEventArgs()
        {
            // Starts not cancelled, so the selected items are laid out unless a handler sets
            // Cancel.Cancel.
            Cancel = new CancelEventArgs(false);
        }
        /// <summary>
        /// Set Cancel.Cancel = true if you don't want to lay out the selected items.
        /// </summary>
        public CancelEventArgs Cancel
        {
            get
            {
                return cancel;
            }
            // A replacement or null CancelEventArgs set here is what the raiser reads afterwards.
            set
            {
                cancel = value;
            }
        }
    }
}
