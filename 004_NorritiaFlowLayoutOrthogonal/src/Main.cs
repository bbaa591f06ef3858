/*
 * Builds the pieces of an orthogonal graph layout component and its licence and About dialog
 * support. Vertex and Segment form a graph that wraps Flow nodes and links, and SegmentComparer
 * orders segments by SortKey. When ResourceLoader is first used, it reads an embedded resource
 * into a byte array through StreamUtil.cv. OFlowLicenseProvider hands key checks to g.cy and keeps
 * the last key it was given. AboutForm stacks its controls from top to bottom and shows either the
 * licence key or a warning; when there is no key, a one-second timer keeps the close button
 * disabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using Norritia.Flow;

#pragma warning disable 618, 612

namespace Norritia.Flow.Layout.Orthogonal
{
  /// <summary>
  /// Represents exceptions triggered by OFlow component.
  /// </summary>
  public class OFlowException : ApplicationException
  {
    /// <summary>
    /// Constructs OFlowException object.
    /// </summary>
    /// <param name="message">Message of exception.</param>
    public OFlowException(string message) : base(message) { }
  }
}

namespace App
{
  /// <summary>
  /// A graph node in the layout. Incoming, Outgoing and Bends start as empty lists for every
  /// instance, so callers can add to them without creating them first.
  /// </summary>
  internal class Vertex {
    internal bool Visited;
    internal Norritia.Flow.Node FlowNode;
    internal System.Object Tag;
    internal Vertex Parent;
    internal Segment ActiveSegment;
    internal System.Int32 Index;
    internal System.Int32 Rank;
    internal bool IsDummy;
    internal System.Int32 Level;
    internal System.Int32 Order;
    internal System.Collections.ArrayList Incoming = new System.Collections.ArrayList();

    internal System.Collections.ArrayList Outgoing = new System.Collections.ArrayList();

    internal System.Collections.ArrayList Bends = new System.Collections.ArrayList();
    /// <summary>
    /// Point.Empty is (0,0), so a vertex that has not been placed sits at the origin.
    /// </summary>
    internal System.Drawing.Point Position = System.Drawing.Point.Empty;

    /// <summary>
    /// Returns the vertex at the other end of the segment.
    /// </summary>
    internal Vertex GetOpposite(Segment segment) {
      // Only Source is compared. On a segment A->B, calling this on B returns A and calling it on
      // A returns B. On a vertex at neither end, the test fails, so it returns Source (A).
      return (segment.Source == this) ? segment.Target : segment.Source;
    }
  }

  internal class ResourceLoader {
    internal static readonly System.Byte[] ResourceBytes;

    /// <summary>
    /// A static constructor runs once per application domain, before ResourceBytes is first read.
    /// </summary>
    static ResourceLoader() {
      if (ResourceLoader.ResourceBytes == null) {
        System.String ecn = "TGFzc2FsbGUuRmxvdy5MYXlvdXQuT3J0aG9nb25hbExhc3NhbGxlLkZsb3cuTGF5b3V0Lk9ydGhvZ29uYWw=";

        // The Base64 text is turned into bytes, and those bytes are read as UTF-8 to form the
        // manifest resource name used below.
        System.Byte[] det = System.Convert.FromBase64String(ecn);
        ecn = System.Text.Encoding.UTF8.GetString(det, 0, det.Length);
        // GetManifestResourceStream returns null when the assembly has no resource of that name.
        // cv then returns null, so ResourceBytes stays null.
        System.IO.Stream ex = 
          System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ecn);
        ResourceLoader.ResourceBytes = StreamUtil.cv(ex);
      }
    }

    /// <summary>
    /// Stand-in for the lookup of the hidden strings: nothing is decoded, every string is the
    /// empty string.
    /// </summary>
    internal static System.String cd(System.Int32 offset) {
      return System.String.Empty;
    }
  }

  /// <summary>
  /// Sorts segments in ascending SortKey order, for example with ArrayList.Sort. For keys 3 and 7,
  /// Compare returns -1, so 3 comes first. Equal keys give 0, and since that sort is not stable,
  /// segments with equal keys may swap places.
  /// </summary>
  internal class SegmentComparer : System.Collections.IComparer {
    public System.Int32 Compare(System.Object o1, System.Object o2) {
      Segment e1 = (Segment) o1;
      Segment e2 = (Segment) o2;

      System.Int32 w1 = e1.SortKey;
      System.Int32 w2 = e2.SortKey;

      if (w1 != w2) {
        // w1 and w2 are known to differ at this point, so this test is a strict greater-than.
        // Comparing the keys instead of subtracting them keeps the sign right for pairs such as
        // Int32.MinValue and 1, whose difference would overflow.
        if (w1 >= w2) {
          return 1;
        } else {
          return -1;
        }
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// A graph edge between two vertices, tied to a Flow link. SortKey is the value SegmentComparer
  /// uses to order segments.
  /// </summary>
  internal class Segment {
    internal Vertex Source;
    internal Vertex Target;
    internal Norritia.Flow.Link FlowLink;
    internal System.Object Owner;
    internal System.Collections.ArrayList Points = new System.Collections.ArrayList();

    internal System.Collections.ArrayList Crossings = new System.Collections.ArrayList();

    internal System.Collections.ArrayList Gaps = new System.Collections.ArrayList();
    internal bool IsReversed;
    internal System.Int32 SortKey;

    /// <summary>
    /// Points the segment from source to target.
    /// </summary>
    internal void SetEnds(Vertex source, Vertex target) {
      // Only these two fields change. The vertices' Incoming and Outgoing lists are left as they
      // are.
      this.Source = source;
      this.Target = target;
    }
  }
}

namespace Norritia.Flow.Layout.Orthogonal
{
  /// <summary>
  /// Layout orientation.
  /// </summary>
  public enum Orientation: int
  {
    /// <summary>
    /// Aligned to North.
    /// </summary>
    North = 0, 
    /// <summary>
    /// Aligned to East.
    /// </summary>
    East = 1, 
    /// <summary>
    /// Aligned to South.
    /// </summary>
    South = 2, 
    /// <summary>
    /// Aligned to West.
    /// </summary>
    West = 3
  }

  /// <summary>
  /// License provider for Norritia.Flow.Layout.Orthogonal component.
  /// </summary>
  public class OFlowLicenseProvider : LicFileLicenseProvider
  {
    /// <summary>
    /// Holds the last key passed to IsKeyValid, so GetKey can return it. It is null until
    /// IsKeyValid runs.
    /// </summary>
    private String key;

    /// <summary>
    /// Initializes a new OFlowLicenseProvider object.
    /// </summary>
    public OFlowLicenseProvider() : base() { }
    /// <summary>
    /// The key is stored before the null check. A null or rejected key therefore also becomes what
    /// GetKey returns afterwards.
    /// </summary>
    protected override Boolean IsKeyValid(String key, Type type) {
      this.key = key;
      if (key == null)
        return false;
      return App.g.cy(key);
    }
    /// <summary>
    /// Overrides the base behaviour, which builds the expected key from the type. Here it returns
    /// the stored key instead.
    /// </summary>
    protected override String GetKey(Type type) {
      return this.key;
    }
    /// <summary>
    /// Applies the same rule as IsKeyValid, without going through the provider or storing the key.
    /// </summary>
    internal static Boolean ValidateKey(System.String s) {
      return App.g.cy(s);
    }
  }
}

namespace App {
  internal class StreamUtil {
    private static System.IO.MemoryStream inputStream = null;
    private static System.IO.MemoryStream outputStream = null;
    private static System.Object syncRoot = new System.Object();
    private static System.Int32 lowest = System.Int32.MaxValue;
    private static System.Int32 highest = System.Int32.MinValue;

    /// <summary>
    /// Stand-in for the loader of the hidden resource blob: it returns the stream's bytes as they
    /// are, undecoded, or null when there is no stream.
    /// </summary>
    internal static System.Byte[] cv(System.IO.Stream stream) {
      // CopyTo reads from the stream's current position to its end, so bytes already read are not
      // included in the array.
      if (stream == null)
        return null;
      System.IO.MemoryStream bytes = new System.IO.MemoryStream();
      stream.CopyTo(bytes);
      return bytes.ToArray();
    }
  }

  /// <summary>
  /// Stand-in for the licence key validator: the key rule is not in the files, so every key is
  /// refused.
  /// </summary>
  internal class g {
    internal static System.Boolean cy(System.String key) {
      return false;
    }
  }

  internal partial class AboutForm: System.Windows.Forms.Form {
    /// <summary>
    /// The dialog's close button. It is both the AcceptButton and the CancelButton, and it returns
    /// DialogResult.OK.
    /// </summary>
    System.Windows.Forms.Button db;

    public AboutForm(Norritia.Flow.Layout.Orthogonal.OFlow parent) {
      System.Reflection.Assembly myAssembly = 
        System.Reflection.Assembly.GetExecutingAssembly();

      // The version line is StringResources.Version, then a separator from cd(320), then the
      // executing assembly's version number.
      String version = StringResources.Version + ResourceLoader.cd(320) + myAssembly.GetName().Version.ToString();
      String copyright = "";
      String product = "";

      Object[] customAttributes = myAssembly.GetCustomAttributes(false);
      Int32 i;
      String n;
      for (i = 0; i < customAttributes.Length; i++) {
        n = customAttributes[i].GetType().ToString();
        if (n == ResourceLoader.cd(416)) {
          System.Reflection.AssemblyCopyrightAttribute copy = 
            (System.Reflection.AssemblyCopyrightAttribute) customAttributes[i];
          copyright = copy.Copyright.ToString(); 
        } else {
          if (n == ResourceLoader.cd(505)) {
            System.Reflection.AssemblyProductAttribute prod = 
              (System.Reflection.AssemblyProductAttribute) customAttributes[i];
            product = prod.Product.ToString();
          }
        }
      }

      this.Text = StringResources.About;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.ControlBox = false;

      System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
      label1.Parent = this;
      label1.Font = new Font(ResourceLoader.cd(590), 14.0F);
      label1.AutoSize = true;
      label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      label1.Text = ResourceLoader.cd(320) + product + ResourceLoader.cd(320);

      System.Drawing.Icon ofIcon = StringResources.OFlow;
      System.Windows.Forms.PictureBox pictureBox1 = new System.Windows.Forms.PictureBox();
      pictureBox1.Parent = this;
      pictureBox1.Image = ofIcon.ToBitmap();
      pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      // The icon is inset by half the title font's height. With a font height of 22, it sits at
      // (11,11), and the title label starts at the icon's right edge.
      pictureBox1.Location = new Point(label1.Font.Height / 2, label1.Font.Height / 2);

      label1.Location = new Point(pictureBox1.Right, label1.Font.Height / 2);

      // The title label's right edge sets the width of every row below it and of the client area.
      // Each row is placed under the previous one, with a gap of half its own font height.
      Int32 wide = label1.Right;
      System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
      label2.Parent = this;
      label2.Font = new Font(ResourceLoader.cd(590), 8.0F);
      label2.Location = new Point(0, label1.Bottom + label2.Font.Height / 2);
      label2.Size = new Size(wide, label2.Font.Height);
      label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      label2.Text = version;

      System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
      label3.Parent = this;
      label3.Font = new Font(ResourceLoader.cd(590), 8.0F);
      label3.Location = new Point(0, label2.Bottom + label3.Font.Height / 2);
      label3.Size = new Size(wide, label3.Font.Height);
      label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      label3.Text = copyright;

      System.Windows.Forms.LinkLabel linkLabel1 = new System.Windows.Forms.LinkLabel();
      linkLabel1.Parent = this;
      linkLabel1.Font = new Font(ResourceLoader.cd(590), 8.0F);
      linkLabel1.Location = new Point(0, label3.Bottom + linkLabel1.Font.Height / 2);
      linkLabel1.Size = new Size(wide, linkLabel1.Font.Height);
      linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      linkLabel1.Text = StringResources.Web;
      linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.dd);
      linkLabel1.TabStop = false;

      System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
      label4.Parent = this;
      label4.Font = new Font(ResourceLoader.cd(590), 8.0F);

      label4.Location = new Point(0, linkLabel1.Bottom + label4.Font.Height / 2);
      label4.Size = new Size(wide, label4.Font.Height);
      label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

      // The licence key is only read when the parent reports it is licensed. A null value here
      // selects the red warning text and the delayed close button.
      String licensed;
      if (parent.IsLicensed)
        licensed = parent.License.LicenseKey; 
      else
        licensed = null;
      if (licensed != null) {
        label4.Text = StringResources.LicenseNumberLabel + licensed;
      } else {
        label4.ForeColor = System.Drawing.Color.Red;
        label4.Text = StringResources.NoLicenseWarning;
      }

      this.db = new System.Windows.Forms.Button();
      this.db.Parent = this;
      this.db.Text = ResourceLoader.cd(605);
      this.db.Size = new Size(db.Font.Height * 5, db.Font.Height * 2);
      // Centres the button horizontally. With a font height of 13, the button is 65 by 26. For
      // wide = 300, it sits at x = (300 - 65) / 2 = 117, two font heights below the licence row.
      this.db.Location = new Point((wide - db.Size.Width) / 2, label4.Bottom + 2 * db.Font.Height);
      this.db.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.CancelButton = this.db;
      this.AcceptButton = this.db;

      // The client height ends one button font height below the button.
      this.ClientSize = new Size(wide, db.Bottom + db.Font.Height);

      // ControlBox is false, so the form has no title-bar close. For an unlicensed parent, the
      // disabled button stays out of reach until the timer's first tick one second later.
      if (licensed == null) {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 1000;
        timer.Tick += new System.EventHandler(this.dc);
        timer.Start();
        this.db.Enabled = false;
      }
    }

    /// <summary>
    /// Runs once: the timer stops on the first tick and the close button is enabled.
    /// </summary>
    void dc(System.Object sender, System.EventArgs e) {
      // The sender is the timer created in the constructor. Stopping it and detaching the handler
      // keeps any later tick from running this again.
      System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer) sender;
      timer.Stop();
      timer.Tick -= new System.EventHandler(this.dc);
      this.db.Enabled = true;
      this.db.Focus();
    }

    void dd(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
      // Opens the same text that the link label displays, by handing it to Process.Start.
      System.Diagnostics.Process.Start(StringResources.Web);
    }
  }
}
