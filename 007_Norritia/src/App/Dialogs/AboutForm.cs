using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Norritia.Flow.Layout.Tree;
namespace App.Dialogs
{
	/// <summary>
	/// The about dialog; TFlow opens it as a reminder when unlicensed, and then its only button
	/// stays disabled for a second.
	/// </summary>
	internal class AboutForm : Form
	{
		private Button okButton;
		private Timer timer;

		public AboutForm ( TFlow parent )
		{
			this.Text = AppResources.About;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.ControlBox = false;
			PictureBox picture = new PictureBox (  );
			picture.Parent = this;
			picture.Image = AppResources.TFlow.ToBitmap (  );
			picture.SizeMode = PictureBoxSizeMode.AutoSize;
			Label title = new Label (  );
			title.Parent = this;
			title.Font = new Font ( "Arial", 14F );
			title.AutoSize = true;
			title.Text = " TFlow " + Assembly.GetExecutingAssembly (  ).GetName (  ).Version + " ";
			// The icon and the title sit half a title line in from the corner; the title's right
			// edge sets the width of the rows below.
			picture.Location = new Point ( title.Font.Height / 2, title.Font.Height / 2 );
			title.Location = new Point ( picture.Right, title.Font.Height / 2 );
			int wide = title.Right;
			Label licenseLabel = new Label (  );
			licenseLabel.Parent = this;
			licenseLabel.Location = new Point ( 0, title.Bottom + licenseLabel.Font.Height );
			licenseLabel.Size = new Size ( wide, 2 * licenseLabel.Font.Height );
			licenseLabel.TextAlign = ContentAlignment.MiddleCenter;
			string key = parent.isLicensed ? parent.license.LicenseKey : null;
			if ( key != null ) {
				licenseLabel.Text = AppResources.LicenseNumberLabel + key;
			} else {
				licenseLabel.ForeColor = Color.Red;
				licenseLabel.Text = AppResources.NoLicenseWarning;
			} // else
			this.okButton = new Button (  );
			this.okButton.Parent = this;
			this.okButton.Text = "OK";
			this.okButton.Size = new Size ( 5 * this.okButton.Font.Height, 2 * this.okButton.Font.Height );
			this.okButton.Location = new Point ( ( wide - this.okButton.Width ) / 2, licenseLabel.Bottom + this.okButton.Font.Height );
			this.okButton.DialogResult = DialogResult.OK;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new Size ( wide, this.okButton.Bottom + this.okButton.Font.Height );
			// Unlicensed, the button is enabled by the first tick of a one second timer.
			if ( key == null ) {
				this.okButton.Enabled = false;
				this.timer = new Timer (  );
				this.timer.Interval = 1000;
				this.timer.Tick += new EventHandler ( this.OnTimerTick );
				this.timer.Start (  );
			} // if
		} //AboutForm

		private void OnTimerTick ( object sender, EventArgs e )
		{
			this.timer.Stop (  );
			this.okButton.Enabled = true;
		} //OnTimerTick
	} //AboutForm
} //App.Dialogs
