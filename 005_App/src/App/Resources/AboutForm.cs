using System;
using System.Windows.Forms;

namespace App.Resources
{
    internal partial class AboutForm
    {
        /// <summary>
        /// Opens the web address that the link label shows.
        /// </summary>
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(((LinkLabel)sender).Text);
        }

        /// <summary>
        /// Runs once: the timer stops and unhooks itself on the first tick, then the OK button is
        /// enabled and given focus.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            timer.Stop();
            timer.Tick -= new EventHandler(OnTimerTick);

            okButton.Enabled = true;
            okButton.Focus();
        }
    }
}
