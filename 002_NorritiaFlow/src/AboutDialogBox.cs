using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Norritia.Flow
{
    class AboutDialogBox : Form
    {
        /// <summary>
        /// Kept as a field so TimerOnTick can re-enable and focus it after the delay.
        /// </summary>
        Button button;

        public AboutDialogBox(AddFlow addflow)
        {
            // Get assembly info
            Assembly assemblyInfo = Assembly.GetExecutingAssembly();
            string version = Properties.Resources.Version + " " + 
                assemblyInfo.GetName().Version.ToString();
            string copyright = "";
            string product = "";
            // Attributes are matched by full type name. If either one is absent, its string stays
            // empty and its row shows blank.
            object[] o = assemblyInfo.GetCustomAttributes(false);

            for (int i = 0; i < o.Length; i++)
            {
                string str = o[i].GetType().ToString();
                if (str == "System.Reflection.AssemblyCopyrightAttribute")
                    copyright = ((AssemblyCopyrightAttribute)o[i]).Copyright.ToString();
                else if (str == "System.Reflection.AssemblyProductAttribute")
                    product = ((AssemblyProductAttribute)o[i]).Product.ToString();
            }

            Text = Properties.Resources.About;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // With no control box the window has no close button, so OK, Enter or Escape (wired
            // below) are the ways out.
            ControlBox = false;

            // Add product title
            Label label1 = new Label();
            label1.Parent = this;
            label1.Font = new Font("Verdana", 14);
            label1.AutoSize = true;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            label1.Text = " " + product + " ";
            
            // Add product icon
            System.Drawing.Icon i8 = Properties.Resources.AddFlow;
            PictureBox box = new PictureBox();
            box.Parent = this;
            box.Image = i8.ToBitmap();
            box.SizeMode = PictureBoxSizeMode.AutoSize;
            // Margins are half the title font's height, so the layout scales with the font rather
            // than with fixed pixels.
            box.Location = new Point(label1.Font.Height / 2, label1.Font.Height / 2);

            label1.Location = new Point(box.Right, label1.Font.Height / 2);
            // The title is AutoSize, so its right edge fixes the width. For example, an icon
            // ending at 40 plus a 200-pixel title gives 240.
            int dialogWidth = label1.Right;

            // Add version label
            Label label2 = new Label();
            label2.Parent = this;
            label2.Font = new Font("Verdana", 8);
            // Each row sits half its font height below the previous row's bottom and spans the
            // full width, so the centered texts line up.
            label2.Location = new Point(0, label1.Bottom + label2.Font.Height / 2);
            label2.Size = new Size(dialogWidth, label2.Font.Height);
            label2.TextAlign = ContentAlignment.MiddleCenter;
            label2.Text = version;

            // Add copyright
            Label label20 = new Label();
            label20.Parent = this;
            label20.Font = new Font("Verdana", 8);
            label20.Location = new Point(0, label2.Bottom + label20.Font.Height / 2);
            label20.Size = new Size(dialogWidth, label20.Font.Height);
            label20.TextAlign = ContentAlignment.MiddleCenter;
            label20.Text = copyright;

            // Add web link
            var link = new LinkLabel();
            link.Parent = this;
            link.Font = new Font("Verdana", 8);
            link.Location = new Point(0, label20.Bottom + link.Font.Height / 2);
            link.Size = new Size(dialogWidth, link.Font.Height);
            link.TextAlign = ContentAlignment.MiddleCenter;
            link.Text = Properties.Resources.Web;
            link.LinkClicked += new LinkLabelLinkClickedEventHandler(labelWeb_LinkClicked);
            link.TabStop = false;

            // Add license number label
            Label label31 = new Label();
            label31.Parent = this;
            label31.Font = new Font("Verdana", 8);
            label31.Location = new Point(0, link.Bottom + label31.Font.Height / 2);
            label31.Size = new Size(dialogWidth, label31.Font.Height);
            label31.TextAlign = ContentAlignment.MiddleCenter;

            // A null key marks the unlicensed case and drives both the red warning and the delayed
            // button below.
            string licenseKey = (addflow.licensed) ? addflow.license.LicenseKey : null;

            if (licenseKey != null) {
                label31.Text = Properties.Resources.LicenseNumberLabel + licenseKey;
            } else {
                label31.ForeColor = Color.Red;
                label31.Text = Properties.Resources.NoLicenseWarning;
            }

            // Add the OK button
            button = new Button();
            button.Parent = this;
            button.Text = "OK";
            button.Size = new Size(5 * button.Font.Height, 2 * button.Font.Height);
            // Centered as (dialogWidth - width) / 2. With a width of 240 and a 13-pixel font, the
            // button is 65 wide and x is 87.
            button.Location = new Point((dialogWidth - button.Size.Width) / 2,
                                         label31.Bottom + 2 * button.Font.Height);
            button.DialogResult = DialogResult.OK;
            // One button serves as both accept and cancel, so Enter and Escape close the dialog
            // with OK, but only while it is enabled.
            CancelButton = AcceptButton = button;

            // Set the client area
            ClientSize = new Size(dialogWidth, button.Bottom + button.Font.Height);

            // Start the timer to disable the button if unlicensed
            if (licenseKey == null)
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 1000;      // In milliseconds
                timer.Tick += new EventHandler(TimerOnTick);
                timer.Start();
                // Until the first tick, the dialog cannot be dismissed by button, Enter or Escape.
                button.Enabled = false;
            }
        }

        /// <summary>
        /// Runs once: it stops the timer that raised Tick (obj) and detaches itself before
        /// unlocking the button.
        /// </summary>
        void TimerOnTick(object obj, EventArgs ea)
        {
            System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)obj;
            timer.Stop();
            // A new delegate removes the old one because delegate equality compares the target and
            // the method.
            timer.Tick -= new EventHandler(TimerOnTick);

            button.Enabled = true;
            button.Focus();
        }

        void labelWeb_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the address with the system's default handler for it.
            System.Diagnostics.Process.Start("http://www.norritia.com");
        }
    }
}
