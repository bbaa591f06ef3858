using System;
using System.Windows.Forms;

namespace A {

	partial class AboutForm {

		// Unlicensed: the OK button is enabled after one second
		private void j(object sender, EventArgs e) {
			System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer) sender;
			timer.Stop();
			timer.Tick-=new EventHandler(j);
			okButton.Enabled = true;
			okButton.Focus();
		}

		// Web label: opens the web site
		private void k(object sender, LinkLabelLinkClickedEventArgs e) {
			System.Diagnostics.Process.Start(((LinkLabel) sender).Text);
		}
	}
}
