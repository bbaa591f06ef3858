/*
 * Unit tests of the diagram core. Each test builds a fresh AddFlow through NewFlow and adds 60 by
 * 40 nodes through AddNode, which the dialog and mouse tests share. The tests check membership in
 * Nodes and Items in creation order, the ends of links, undo and redo, grouping of changes into
 * one step, refused arguments, in-place editing, cancelable events and the removal of children.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norritia.Flow;
using Xunit;

namespace Norritia.Tests
{
	public class CoreTests
	{
		/// <summary>
		/// A fixed 400 by 300 size gives every test that clicks or renders a known area, with room
		/// for the coordinates they use.
		/// </summary>
		internal static AddFlow NewFlow()
		{
			AddFlow af = new AddFlow();
			af.Size = new Size(400, 300);
			return af;
		}

		/// <summary>
		/// Every node is 60 wide and 40 high, so a node at (10,10) spans to (70,50). The link-end
		/// and mouse tests rely on these edges.
		/// </summary>
		internal static Node AddNode(AddFlow af, float x, float y, string text = null)
		{
			Node node = new Node(x, y, 60, 40, text, af.DefNode);
			af.Nodes.Add(node);
			return node;
		}

		[Fact]
		public void NodesAndLinksJoinTheDiagram()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10, "a");
			Node b = AddNode(af, 200, 10, "b");
			Link link = a.OutLinks.Add(b);

			// Nodes holds only the nodes, while Items also holds the link, in the order the items
			// were made.
			Assert.Equal(new[] { a, b }, af.Nodes.Cast<Node>());
			Assert.Equal(new Item[] { a, b, link }, af.Items.Cast<Item>());
			Assert.Same(link, a.Links.Cast<Link>().Single());
			Assert.Same(link, b.InLinks.Cast<Link>().Single());
			Assert.Same(a, link.Org);
			Assert.Same(b, link.Dst);
			// The link ends on the borders of the nodes that face each other.
			Assert.Equal(70, link.Points[0].X, 1);
			Assert.Equal(200, link.Points[link.Points.Count - 1].X, 1);
		}

		[Fact]
		public void RemovingANodeTakesItsLinksAndUndoBringsThemBack()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			Node b = AddNode(af, 200, 10);
			Node c = AddNode(af, 10, 200);
			Link ab = a.OutLinks.Add(b);
			Link ca = c.OutLinks.Add(a);
			Link bc = b.OutLinks.Add(c);

			// Removing a also removes ab and ca, which touch it, so only bc stays among the items,
			// and c keeps one link.
			a.Remove();
			Assert.Equal(new[] { b, c }, af.Nodes.Cast<Node>());
			Assert.Equal(new Item[] { b, c, bc }, af.Items.Cast<Item>());
			Assert.Null(ab.AddFlow);
			Assert.Single(c.Links.Cast<Link>());

			// One Undo brings back the node and both of its links, and Items regains its earlier
			// order.
			af.Undo();
			Assert.Equal(3, af.Nodes.Count);
			Assert.Equal(new Item[] { a, b, c, ab, ca, bc }, af.Items.Cast<Item>());
			Assert.Equal(2, a.Links.Count);

			af.Redo();
			Assert.Equal(2, af.Nodes.Count);
			Assert.Equal(1, b.Links.Count);
		}

		[Fact]
		public void PropertyChangeIsUndoneAndRedone()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			// A lone property change is its own undo step; SystemColors.Window is the fill that a
			// new node is expected to have.
			a.FillColor = Color.Red;

			af.Undo();
			Assert.Equal(SystemColors.Window, a.FillColor);
			af.Redo();
			Assert.Equal(Color.Red, a.FillColor);
		}

		[Fact]
		public void ChangesBetweenBeginActionAndEndActionUndoInOneStep()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10, "old");
			// The library's own action codes are refused (see LibraryActionCodesAreRefused), so
			// the grouping uses 1001.
			af.BeginAction(1001);
			a.Text = "new";
			a.DrawColor = Color.Blue;
			a.Location = new PointF(50, 60);
			af.EndAction();

			af.Undo();
			Assert.Equal("old", a.Text);
			Assert.Equal(SystemColors.WindowText, a.DrawColor);
			Assert.Equal(new PointF(10, 10), a.Location);
			// The node itself is the step before.
			Assert.Same(af, a.AddFlow);
			Assert.True(af.CanUndo());
			af.Redo();
			Assert.Equal("new", a.Text);
			Assert.Equal(new PointF(50, 60), a.Location);
			// Redoing the only undone step leaves nothing more to redo.
			Assert.False(af.CanRedo());
		}

		[Fact]
		public void ChildrenFlagsAreUndoneAndRedone()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			Node b = AddNode(af, 200, 10);
			// The child gives node a children; the link is then made with none.
			AddNode(af, 20, 20).Parent = a;
			Link link = a.OutLinks.Add(b);
			// Each flag change is a separate step: the first Undo reverts only RemoveChildren, the
			// second HighlightChildren, and two Redos reapply both. The same sequence runs on the
			// node and on the link.
			foreach (Item item in new Item[] { a, link })
			{
				item.HighlightChildren = false;
				item.RemoveChildren = false;
				af.Undo();
				Assert.False(item.HighlightChildren);
				Assert.True(item.RemoveChildren);
				af.Undo();
				Assert.True(item.HighlightChildren);
				af.Redo();
				af.Redo();
				Assert.False(item.HighlightChildren);
				Assert.False(item.RemoveChildren);
			}

			// The node page groups its changes under BeginAction(1001).
			af.BeginAction(1001);
			a.HighlightChildren = true;
			a.RemoveChildren = true;
			a.Text = "new";
			af.EndAction();
			af.Undo();
			Assert.False(a.HighlightChildren);
			Assert.False(a.RemoveChildren);
			// The node was added with no text, so undoing the group brings back null.
			Assert.Null(a.Text);
		}

		[Fact]
		public void LibraryActionCodesAreRefused()
		{
			AddFlow af = NewFlow();
			// Code 5 ends with IndexOutOfRangeException instead of opening a group.
			Assert.Throws<System.IndexOutOfRangeException>(() => af.BeginAction(5));
		}

		[Fact]
		public void NegativeRectanglesAreRefused()
		{
			// A negative x is refused by the constructor, and a negative y by the Rect setter.
			Assert.Throws<AddFlowException>(() => new Node(-1, 10, 20, 20));
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			Assert.Throws<AddFlowException>(() => a.Rect = new RectangleF(5, -5, 10, 10));
		}

		[Fact]
		public void AnItemBelongsToOneDiagram()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			// A node already in one diagram cannot be added to a second one.
			Assert.Throws<AddFlowException>(() => NewFlow().Nodes.Add(a));
		}

		[Fact]
		public void InPlaceEditUpdatesOrKeepsTheText()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10, "old");

			// BeginEdit puts one TextBox into af.Controls. EndEdit(true) drops the typed text and
			// removes the box, while EndEdit(false) keeps the text, and that edit can be undone.
			a.BeginEdit();
			Assert.True(a.IsEditing);
			af.Controls.OfType<TextBox>().Single().Text = "typed";
			a.EndEdit(true);
			Assert.Equal("old", a.Text);
			Assert.Empty(af.Controls.OfType<TextBox>());

			a.BeginEdit();
			af.Controls.OfType<TextBox>().Single().Text = "typed";
			a.EndEdit(false);
			Assert.Equal("typed", a.Text);
			Assert.False(a.IsEditing);

			af.Undo();
			Assert.Equal("old", a.Text);
		}

		[Fact]
		public void BeforeEventsMayCancelAndAfterEventsFollow()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			Node b = AddNode(af, 200, 10);
			// Any link to a is cancelled, so b to a is never made; removing b is cancelled too,
			// and removing a takes only the link a to b, which AfterRemoveLink counts once.
			af.BeforeAddLink += (s, e) => e.Cancel.Cancel = e.Dst == a;
			af.BeforeRemoveNode += (s, e) => e.Cancel.Cancel = e.Node == b;
			int removedLinks = 0;
			af.AfterRemoveLink += (s, e) => removedLinks++;

			b.OutLinks.Add(a);
			Assert.Equal(0, a.Links.Count);
			a.OutLinks.Add(b);
			b.Remove();
			Assert.Equal(2, af.Nodes.Count);
			a.Remove();
			Assert.Equal(1, removedLinks);
			Assert.Equal(new[] { b }, af.Nodes.Cast<Node>());
		}

		[Fact]
		public void ClearingTheNodesUndoesInOneStep()
		{
			AddFlow af = NewFlow();
			Node a = AddNode(af, 10, 10);
			Node b = AddNode(af, 200, 10);
			a.OutLinks.Add(b);
			a.OutLinks.Add(a);

			// The items are a, b, the link a to b and the self link; Clear removes all four, and
			// one Undo restores them.
			af.Nodes.Clear();
			Assert.Equal(0, af.Items.Count);
			af.Undo();
			Assert.Equal(4, af.Items.Count);
			// The self link stands once in the node's links.
			Assert.Equal(2, a.Links.Count);
			Assert.Equal(2, a.OutLinks.Count);

			// Clearing a node's links is one step, and the next change another.
			a.Links.Clear();
			a.Text = "after";
			af.Undo();
			Assert.Equal(0, a.Links.Count);
			af.Undo();
			Assert.Equal(2, a.Links.Count);
		}

		[Fact]
		public void RemovingAParentRemovesItsChildren()
		{
			AddFlow af = NewFlow();
			Node parent = AddNode(af, 10, 10);
			Node label = AddNode(af, 20, 20);
			// label is removed with parent by default, while keeper's RemoveChildren set to false
			// leaves kept in place, so kept is the only node left.
			label.Parent = parent;
			Node keeper = AddNode(af, 200, 10);
			Node kept = AddNode(af, 210, 20);
			kept.Parent = keeper;
			keeper.RemoveChildren = false;

			parent.Remove();
			keeper.Remove();
			Assert.Equal(new[] { kept }, af.Nodes.Cast<Node>());

			// A link removed with its label comes back with it, after a redo too.
			Link link = kept.OutLinks.Add(AddNode(af, 300, 200));
			label = AddNode(af, 300, 100);
			// A node can be the child of a link. The undo, redo, undo cycle checks that the child
			// relation survives being rebuilt twice.
			label.Parent = link;
			link.Remove();
			af.Undo();
			af.Redo();
			af.Undo();
			Assert.Same(link, label.Parent);
			Assert.True(link.Children.Contains(label));
			Assert.Contains(label, af.Nodes.Cast<Node>());
		}
	}
}
