/*
 * Checks saving a diagram to XML and loading it into another control: shapes, colours, link
 * points, arrows, line styles, self links, extra node data, label parents and custom node creation
 * on read. Save and Load wrap the control's WriteXml and ReadXml around string buffers.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Norritia.Flow;
using Xunit;

namespace Norritia.Tests
{
	public class XmlTests
	{
		static string Save(AddFlow af)
		{
			StringWriter sw = new StringWriter();
			// The writer is disposed before the text is taken, which flushes everything it
			// buffered; reading sw inside the using block could miss the end.
			using (XmlWriter writer = XmlWriter.Create(sw))
				af.WriteXml(writer);
			return sw.ToString();
		}

		static void Load(AddFlow af, string xml)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
				af.ReadXml(reader);
		}

		[Fact]
		public void ADiagramSavedAndLoadedIsTheSame()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10, "first");
			a.Shape = new Shape(ShapeStyle.Rectangle, ShapeOrientation.so_0);
			a.FillColor = Color.Red;
			Node b = CoreTests.AddNode(af, 200, 100, "second");
			b.Shape = new Shape(ShapeStyle.Decision, ShapeOrientation.so_0);
			b.DrawColor = Color.Blue;
			Link ab = a.OutLinks.Add(b, "bent");
			ab.Points.Add(new PointF(40, 130));
			ab.ArrowOrg = new Arrow(ArrowStyle.Circle, ArrowSize.Large, ArrowAngle.deg30, true);
			Link ba = b.OutLinks.Add(a);
			ba.Line = new Line(LineStyle.Bezier);
			Link self = b.OutLinks.Add(b);
			a.ZOrder = 4;
			a.Tag = "extra of a";
			// Extra data goes out per node from its Tag and comes back through the handler on
			// copy, so both handlers must write and read the same single element for the stream to
			// stay in step.
			af.WriteXMLNodeExtraData += (s, e) => e.Writer.WriteElementString("Extra", (string) e.Node.Tag);

			AddFlow copy = CoreTests.NewFlow();
			copy.ReadXMLNodeExtraData += (s, e) => e.Node.Tag = e.Reader.ReadElementContentAsString();
			Load(copy, Save(af));

			Assert.Equal(af.Items.Cast<Item>().Select(i => i.Text), copy.Items.Cast<Item>().Select(i => i.Text));
			Node a2 = copy.Nodes.Cast<Node>().Single(n => n.Text == "first");
			Node b2 = copy.Nodes.Cast<Node>().Single(n => n.Text == "second");
			Assert.Equal(a.Rect, a2.Rect);
			Assert.Equal(ShapeStyle.Decision, b2.Shape.Style);
			Assert.Equal(Color.Red.ToArgb(), a2.FillColor.ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), b2.DrawColor.ToArgb());
			Assert.Equal("extra of a", a2.Tag);

			// Links are found by position in each node's OutLinks, in the order they were added:
			// ab on a, then ba and the self link on b.
			Link ab2 = a2.OutLinks[0], ba2 = b2.OutLinks[0], self2 = b2.OutLinks[1];
			Assert.Same(b2, ab2.Dst);
			Assert.Equal(ab.Points.Cast<PointF>(), ab2.Points.Cast<PointF>());
			Assert.Equal(ArrowStyle.Circle, ab2.ArrowOrg.Style);
			Assert.Equal(LineStyle.Bezier, ba2.Line.Style);
			Assert.Equal(ba.Points.Cast<PointF>(), ba2.Points.Cast<PointF>());
			Assert.Same(b2, self2.Org);
			Assert.Same(b2, self2.Dst);
			Assert.Equal(self.Points.Cast<PointF>(), self2.Points.Cast<PointF>());
			// Loading leaves nothing to undo.
			Assert.False(copy.CanUndo());
		}

		[Fact]
		public void LoadingReplacesTheDiagramAndKeepsLabelsOnTheirParents()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10, "a");
			Node b = CoreTests.AddNode(af, 200, 10, "b");
			Link ab = a.OutLinks.Add(b);
			Node label = CoreTests.AddNode(af, 100, 40, "label");
			label.Parent = ab;
			ab.AdjustDst = true;
			ab.Points[1] = new PointF(195, 30);

			AddFlow copy = CoreTests.NewFlow();
			CoreTests.AddNode(copy, 300, 200, "old");
			int custom = 0;
			// For the node marked "mine" on write, the reader handler supplies its own Node;
			// custom ends at 1 because only b carried the mark.
			copy.BeforeReadXMLNode += (s, e) => { if (e.Custom == "mine") { custom++; e.Node = new Node(); } };
			af.BeforeWriteXMLNode += (s, e) => e.Custom = e.Node == b ? "mine" : null;
			Load(copy, Save(af));

			// The node "old" that was already in copy is gone, so loading replaces the diagram
			// rather than adding to it.
			Assert.Equal(new[] { "a", "b", "label" }, copy.Nodes.Cast<Node>().Select(n => n.Text));
			Assert.Equal(1, custom);
			Link ab2 = copy.Nodes[0].OutLinks[0];
			Assert.Equal(new PointF(195, 30), ab2.Points[1]);
			Assert.Same(ab2, copy.Nodes[2].Parent);
			Assert.True(ab2.Children.Contains(copy.Nodes[2]));
		}
	}
}
