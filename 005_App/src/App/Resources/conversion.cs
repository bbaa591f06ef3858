/*
 * Supports the flow layout with routing records, shared static state, the about dialog and license
 * checks. LinkPath carries one link's route data: its source and target layout nodes, bends,
 * offsets, end points and bounds, tied to the NodeLabel that created it. AboutForm builds its
 * whole dialog in code from assembly attributes and the license state of the SPFlow it is given.
 * SPFlowLicenseProvider keeps the framework's license-file lookup but sends every key check to
 * LicenseKeyValidator. It remembers the last checked key so that GetKey can return it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using Norritia.Flow;
using Norritia.Flow.Layout;
using Norritia.Flow.Layout.SP;

namespace App.Resources
{
    internal partial class LinkPath
    {

        /// <summary>
        /// Null unless set; nothing here assigns a parent.
        /// </summary>
        internal LinkPath Parent = null;
        /// <summary>
        /// Untyped list; this code does not fix what type the bend entries have.
        /// </summary>
        internal ArrayList Bends = new ArrayList();

        /// <summary>
        /// Defaults to High; the public constructor always overwrites it with the face argument.
        /// </summary>
        internal Level Style = Level.High;

        /// <summary>
        /// Copied from the layout link in the constructor; both stay null when that link is null.
        /// </summary>
        internal LayoutNode Source, Target;
        internal LayoutLink Link;

        internal int Rank;
        internal string Label = null;

        internal int StartOffset;

        /// <summary>
        /// Both end points start as PointF.Empty, which is (0,0), until the route is computed.
        /// </summary>
        internal PointF StartPoint = PointF.Empty;
        internal PointF EndPoint = PointF.Empty;

        internal int EndOffset;

        /// <summary>
        /// The NodeLabel passed in at construction.
        /// </summary>
        private NodeLabel owner;
        internal RectangleF Bounds = RectangleF.Empty;

        /// <summary>
        /// A path without an owner or link can only be created inside this class.
        /// </summary>
        private LinkPath()
        { }

        internal LinkPath(NodeLabel layout, Level face, LayoutLink fl)
        {
            owner = layout;
            Style = face;
            Link = fl;
            // The null guard lets a path exist without a link, but ToString would then fail on the
            // null Source.
            if (fl != null)
            {
                Source = fl.Source;
                Target = fl.Target;
            }
        }

        public override string ToString()
        {
            // Reads Source.Node and Target.Node, so both must be set before this is called.
            string s = "Link from " + this.Source.Node.Text +
                " to " + this.Target.Node.Text + " ";
            // Inbound is tested before outbound; a path matching neither gets the loop prefix.
            if (this.IsInbound())
                return "Leaving node " + s;
            else if (this.IsOutbound())
                return "Arriving into node " + s;
            else
                return "Node auto loop " + s;
        }

    }
}
namespace App.Resources
{
    internal partial class SharedState
    {

        /// <summary>
        /// Static state shared by every use of the class; the static constructor sets these fields
        /// again.
        /// </summary>
        private static System.IO.MemoryStream primaryStream = null, secondaryStream = null;

        /// <summary>
        /// Created in the static constructor, so it exists before any static member is first used.
        /// </summary>
        private static object syncRoot;

        /// <summary>
        /// The extreme starting values put minimum above and maximum below every other int.
        /// </summary>
        private static int minimum = Int32.MaxValue, maximum = Int32.MinValue;

        static SharedState()
        {
            syncRoot = new object();
            minimum = Int32.MaxValue;
            maximum = Int32.MinValue;
            primaryStream = null;
            secondaryStream = null;
        }

    }
}
namespace App.Resources
{

    internal class Notice
    {

        /// <summary>
        /// Reset in the constructor, so it holds the local time at which the notice was made.
        /// </summary>
        private DateTime time = DateTime.Now;
        private string text = null;

        internal Notice(string stage)
        {
            time = DateTime.Now;
            text = stage;
        }

    }
}
namespace App.Resources
{

    /*
     * This window shows up the assembly version.
     */
    internal partial class AboutForm : System.Windows.Forms.Form
    {

        private Button okButton = null;

        /// <summary>
        /// Reads sp.licensed with no null check, so sp must not be null.
        /// </summary>
        public AboutForm(SPFlow sp)
        {

            Assembly a = Assembly.GetExecutingAssembly();

            // Version.ToString gives the four-part assembly version.
            string version = LocalizedStrings.Version +
                " " + a.GetName().Version.ToString();

            // Both stay empty when the assembly lacks the matching attribute.
            string copyright = "";
            string product = "";

            // Get the copyright:
            object[] att = a.GetCustomAttributes(false);
            // Matches attributes by full type name; if one appears more than once, the last one
            // seen wins.
            for (int i = 0; i < att.Length; i++)
            {

                // Search for AssemblyCopyrightAttribute:
                string typeName = att[i].GetType().ToString();
                if (typeName == "System.Reflection.AssemblyCopyrightAttribute")
                {
                    System.Reflection.AssemblyCopyrightAttribute ca = (System.Reflection.AssemblyCopyrightAttribute)att[i];
                    copyright = ca.Copyright.ToString();
                }

                // Search for AssemblyProductAttribute:
                else if (typeName == "System.Reflection.AssemblyProductAttribute")
                {
                    System.Reflection.AssemblyProductAttribute pa = (System.Reflection.AssemblyProductAttribute)att[i];
                    product = pa.Product.ToString();
                }
            }

            // Title:
            Text = LocalizedStrings.About;
            // A fixed dialog with no control box, so the OK button is the way to close it.
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ControlBox = false;

            // Picture and product name (with font height):
            Label l1 = new Label();
            l1.Parent = this;
            l1.Font = new Font("Arial", 14);
            l1.AutoSize = true;
            l1.TextAlign = ContentAlignment.MiddleCenter;
            // The surrounding spaces add a little padding inside the auto-sized label.
            l1.Text = " " + product + " ";

            Icon icon = LocalizedStrings.SPFlow;
            PictureBox pb = new PictureBox();
            pb.Parent = this;
            pb.Image = icon.ToBitmap();
            pb.SizeMode = PictureBoxSizeMode.AutoSize;

            // The icon sits half a font height in from the top-left corner, and the product label
            // starts at the icon's right edge.
            pb.Location = new Point(l1.Font.Height / 2, l1.Font.Height / 2);
            l1.Location = new Point(pb.Right, l1.Font.Height / 2);
            int labelWidth = l1.Right; // Used as width for next labels (aligned center too).

            // Version:
            Label l2 = new Label();
            l2.Parent = this;
            l2.Font = new Font("Arial", 8);
            // Each label below is stacked half its own font height under the one above and is
            // exactly labelWidth wide.
            l2.Location = new Point(0, l1.Bottom + l2.Font.Height / 2);
            l2.Size = new Size(labelWidth, l2.Font.Height);
            l2.TextAlign = ContentAlignment.MiddleCenter;
            l2.Text = version;

            // Copyright:
            Label l3 = new Label();
            l3.Parent = this;
            l3.Font = new Font("Arial", 8);
            l3.Location = new Point(0, l2.Bottom + l3.Font.Height / 2);
            l3.Size = new Size(labelWidth, l3.Font.Height);
            l3.TextAlign = ContentAlignment.MiddleCenter;
            l3.Text = copyright;

            // Url:
            LinkLabel l4 = new LinkLabel();
            l4.Parent = this;
            l4.Font = new Font("Arial", 8);
            l4.Location = new Point(0, l3.Bottom + l4.Font.Height / 2);
            l4.Size = new Size(labelWidth, l4.Font.Height);
            l4.TextAlign = ContentAlignment.MiddleCenter;
            l4.Text = LocalizedStrings.Web;
            l4.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);
            l4.TabStop = false;

            // License:
            Label l5 = new Label();
            l5.Parent = this;
            l5.Font = new Font("Arial", 8);
            l5.Location = new Point(0, l4.Bottom + l5.Font.Height / 2);
            l5.Size = new Size(labelWidth, l5.Font.Height);
            l5.TextAlign = ContentAlignment.MiddleCenter;
            // The key is null when sp is unlicensed, and also when its license has no key.
            string key = sp.licensed ? sp.license.LicenseKey : null;
            if (key != null)
            {
                l5.Text = LocalizedStrings.LicenseNumberLabel + key;
            }
            else
            {
                // With no key, the warning text is shown in red.
                l5.ForeColor = Color.Red;
                l5.Text = LocalizedStrings.NoLicenseWarning;
            }

            // Button:
            this.okButton = new Button();
            okButton.Parent = this;
            okButton.Text = "Ok";
            // The button is 5 by 2 font heights; for example a height of 13 gives 65x26, and with
            // labelWidth 300 it is centred at x = (300-65)/2 = 117.
            okButton.Size = new Size(5 * okButton.Font.Height, 2 * okButton.Font.Height);
            okButton.Location = new Point(
                (labelWidth - okButton.Size.Width) / 2,
                l5.Bottom + 2 * okButton.Font.Height);
            // The button is both AcceptButton and CancelButton, so Enter and Escape each press it
            // and return OK.
            okButton.DialogResult = DialogResult.OK;
            this.CancelButton = okButton;
            this.AcceptButton = okButton;

            // Size:
            ClientSize = new Size(labelWidth, okButton.Bottom + okButton.Font.Height);

            // Without a key, OK starts disabled and a one-second timer raises OnTimerTick.
            if (key == null)
            {
                Timer timer = new Timer();
                timer.Interval = 1000;
                timer.Tick += new EventHandler(OnTimerTick);
                timer.Start();
                this.okButton.Enabled = false;
            }
        }

    }
}
namespace Norritia.Flow.Layout.SP
{
    /*
     * Indicate a generic SPFlow exception.
     */
    public class SPFlowException : System.ApplicationException
    {

        /// <summary>
        /// The message is passed straight to ApplicationException.
        /// </summary>
        public SPFlowException(string message) : base(message)
        { }
    }
}
namespace Norritia.Flow.Layout.SP
{
    /*
     * Provides with the license validation.
     */
    public class SPFlowLicenseProvider : System.ComponentModel.LicFileLicenseProvider
    {

        /// <summary>
        /// The key from the most recent IsKeyValid call, which GetKey returns.
        /// </summary>
        private string lastKey = null;

        public SPFlowLicenseProvider()
        { }

        /// <summary>
        /// The key is stored before the null test, so a null or invalid key is still remembered.
        /// </summary>
        protected override bool IsKeyValid(string key, Type type)
        {

            // Save for GetKey():
            lastKey = key;

            if (key == null)
                return false;

            return App.Resources.LicenseKeyValidator.IsValid(key);
        }

        /// <summary>
        /// Ignores type and returns the last key given to IsKeyValid, or null before the first
        /// check.
        /// </summary>
        protected override string GetKey(Type type)
        {
            return lastKey;
        }

        /// <summary>
        /// A static check that needs no provider; unlike IsKeyValid, it has no null guard and does
        /// not update lastKey.
        /// </summary>
        internal static bool IsLicenseValid(string key)
        {
            return App.Resources.LicenseKeyValidator.IsValid(key);
        }

    }
}
namespace App.Resources
{
    /// <summary>
    /// Explicit values 0 to 2, so the levels compare in order as integers.
    /// </summary>
    internal enum Level
    {
        Low = 0,
        Medium = 1,
        High = 2
    }
}
namespace Norritia.Flow.Layout.SP
{

    public enum DrawingStyle
    {
        BusOrthogonalDrawing,
        StraightLine,
        VisibilityDrawing
    }

    /*
     * Rotation orientation.
     */
    public enum Orientation
    {
        North,
        East,
        South,
        West
    }
}
