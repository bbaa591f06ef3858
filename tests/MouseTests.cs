/*
 * Feeds mouse and key input to an AddFlow by invoking Control's protected On handlers through
 * reflection, so no window has to be shown or focused. Click is a press and a release at one
 * point; Drag is a press, a move through the midpoint, a move to the end and a release there. The
 * tests check selection, moving, resizing through handles, stretching and reconnecting links,
 * adding nodes and links by dragging, in-place text editing and the undo steps that these make.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norritia.Flow;
using Xunit;

namespace Norritia.Tests
{
	public class MouseTests
	{
		static void Send(Control control, string name, EventArgs e)
		{
			// The lookup matches the handler by name and by the exact type of the argument, so a
			// KeyEventArgs finds OnKeyDown(KeyEventArgs) and EventArgs.Empty finds
			// OnDoubleClick(EventArgs).
			typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		static MouseEventArgs At(int x, int y)
		{
			// Left button, one click, no wheel movement.
			return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		}

		static void Click(AddFlow af, int x, int y)
		{
			Send(af, "OnMouseDown", At(x, y));
			Send(af, "OnMouseUp", At(x, y));
		}

		static void Drag(AddFlow af, int x1, int y1, int x2, int y2)
		{
			Send(af, "OnMouseDown", At(x1, y1));
			// The midpoint move gives the control a move event between the start and the end.
			Send(af, "OnMouseMove", At((x1 + x2) / 2, (y1 + y2) / 2));
			Send(af, "OnMouseMove", At(x2, y2));
			Send(af, "OnMouseUp", At(x2, y2));
		}

		[Fact]
		public void AClickSelectsTheTopItemAndABlankClickClears()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			// b overlaps a, which spans 10 to 70 by 10 to 50; (50,30) lies in both, and b, added
			// later, is picked.
			Node b = CoreTests.AddNode(af, 40, 20);
			Link link = a.OutLinks.Add(CoreTests.AddNode(af, 10, 200));
			int changes = 0;
			af.SelectionChange += (s, e) => changes++;

			Click(af, 50, 30);
			Assert.True(b.Selected);
			Assert.False(a.Selected);
			// The link runs from a's bottom at x = 40 down to the node at y = 200, so (40,120) is
			// on it; (300,250) is blank.
			Click(af, 40, 120);
			Assert.True(link.Selected);
			Assert.False(b.Selected);
			Click(af, 300, 250);
			Assert.False(link.Selected);
			Assert.Equal(4, changes);

			// A node selected before it joins the diagram is in the selection that a click clears.
			Node c = new Node(300, 10, 60, 40, null, af.DefNode);
			c.Selected = true;
			af.Nodes.Add(c);
			Click(af, 300, 250);
			Assert.False(c.Selected);
		}

		[Fact]
		public void DraggingSelectedNodesMovesThemInOneStep()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			Node b = CoreTests.AddNode(af, 200, 10);
			Node c = CoreTests.AddNode(af, 200, 200);
			Link ab = a.OutLinks.Add(b);
			ab.Points.Add(new PointF(100, 100));
			b.OutLinks.Add(c);
			a.Selected = true;
			b.Selected = true;
			c.Selected = true;
			c.YMoveable = false;

			// The drag moves by (30,20), so a and b move by (30,20), but c, fixed vertically,
			// moves only by 30 in x.
			Drag(af, 30, 30, 60, 50);
			Assert.Equal(new PointF(40, 30), a.Location);
			Assert.Equal(new PointF(230, 30), b.Location);
			Assert.Equal(new PointF(230, 200), c.Location);
			// The link between two moved nodes moves whole.
			Assert.Equal(new PointF(130, 120), ab.Points[1]);

			af.Undo();
			Assert.Equal(new PointF(10, 10), a.Location);
			Assert.Equal(new PointF(200, 10), b.Location);
			Assert.Equal(new PointF(200, 200), c.Location);
			Assert.Equal(new PointF(100, 100), ab.Points[1]);
		}

		[Fact]
		public void DraggingAHandleResizesTheNodeWhereItMay()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			// The click selects a, which shows its handles.
			Click(af, 40, 30);
			// Handle 7 is the bottom right corner, half a handle out of the node.
			Drag(af, 73, 53, 103, 83);
			// The corner at (70,50) dragged by (30,30) makes the node 90 by 70.
			Assert.Equal(new RectangleF(10, 10, 90, 70), a.Rect);
			af.Undo();
			Assert.Equal(new RectangleF(10, 10, 60, 40), a.Rect);

			// A corner handle needs both directions sizeable: the drag falls on the blank area.
			a.YSizeable = false;
			Drag(af, 73, 53, 103, 83);
			Assert.Equal(new RectangleF(10, 10, 60, 40), a.Rect);
			// The third node shows that the drag drew a new node instead of resizing a.
			Assert.Equal(2, af.Nodes.Count);
		}

		[Fact]
		public void StretchingALinkAddsPointsAndMovesItsEnds()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			Node b = CoreTests.AddNode(af, 200, 10);
			Node c = CoreTests.AddNode(af, 200, 200);
			Link link = a.OutLinks.Add(b);
			link.Selected = true;
			bool refuse = true;
			af.BeforeChangeDst += (s, e) => e.Cancel.Cancel = refuse;

			// The middle handle of the segment adds a point.
			Drag(af, 135, 30, 135, 120);
			// The segment runs from (70,30) to (200,30), so its middle handle is at (135,30), and
			// the drop becomes Points[1].
			Assert.Equal(3, link.Points.Count);
			Assert.Equal(new PointF(135, 120), link.Points[1]);
			af.Undo();
			Assert.Equal(2, link.Points.Count);

			// The last point dropped on another node moves the link there, unless refused.
			Drag(af, 200, 30, 230, 220);
			Assert.Same(b, link.Dst);
			refuse = false;
			Drag(af, 200, 30, 230, 220);
			Assert.Same(c, link.Dst);
			Assert.Equal(0, b.Links.Count);
			Assert.Equal(1, c.Links.Count);
			af.Undo();
			Assert.Same(b, link.Dst);

			// The end of an orthogonal link dragged below and left of its node: the route stays
			// horizontal and vertical, from the origin's bottom to the destination's left side.
			link.Selected = false;
			Link hv = a.OutLinks.Add(c);
			hv.Line = new Line(LineStyle.VHV, true, false);
			hv.Selected = true;
			Drag(af, 230, 200, 150, 280);
			// The route starts at a's bottom centre (40,50) and ends at c's left middle (200,220).
			Assert.Equal(new[] { new PointF(40, 50), new PointF(40, 280), new PointF(150, 280), new PointF(150, 220), new PointF(200, 220) }, hv.Points.Cast<PointF>());
		}

		[Fact]
		public void DraggingOnBlankAddsANodeAndFromANodeAddsALink()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			Node b = CoreTests.AddNode(af, 200, 10);
			// Nodes wider than 100 are cancelled: the first drag draws one 50 by 40, and the
			// second, 140 wide, is refused.
			af.BeforeAddNode += (s, e) => e.Cancel.Cancel = e.Rect.Width > 100;
			Node added = null;
			af.AfterAddNode += (s, e) => added = e.Node;

			Drag(af, 100, 150, 150, 190);
			Assert.Equal(new RectangleF(100, 150, 50, 40), added.Rect);
			Assert.Equal(3, af.Nodes.Count);
			Drag(af, 250, 120, 390, 160);
			Assert.Equal(3, af.Nodes.Count);

			// A drag from inside a to inside b makes a link instead of a node.
			Drag(af, 40, 30, 230, 30);
			Link link = a.OutLinks.Cast<Link>().Single();
			Assert.Same(b, link.Dst);
			af.Undo();
			Assert.Equal(0, a.Links.Count);
			b.InLinkable = false;
			// b no longer accepts incoming links, so the drag from the added node makes none.
			Drag(af, 125, 170, 230, 30);
			Assert.Equal(0, added.Links.Count);
		}

		[Fact]
		public void DoubleClickEditsTheTextEnterKeepsItEscapeCancels()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10, "old");

			Click(af, 40, 30);
			// The double click edits the selected node's text; Enter keeps the typed text and
			// Escape drops it.
			Send(af, "OnDoubleClick", EventArgs.Empty);
			TextBox box = af.Controls.OfType<TextBox>().Single();
			box.Text = "new";
			Send(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("new", a.Text);

			Send(af, "OnDoubleClick", EventArgs.Empty);
			box = af.Controls.OfType<TextBox>().Single();
			box.Text = "other";
			Send(box, "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Assert.Equal("new", a.Text);
			Assert.False(a.IsEditing);

			a.LabelEdit = false;
			Send(af, "OnDoubleClick", EventArgs.Empty);
			// With LabelEdit off, a double click opens no box.
			Assert.Empty(af.Controls.OfType<TextBox>());
		}
	}
}
