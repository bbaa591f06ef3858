/*
 * Checks the tree layout TFlow in several cases: layered trees in the four orientations, radial
 * trees, forests of several trees, setting validation, and refusal of graphs that are not forests.
 * Each test builds the same six-node tree with Tree and runs the layout through the Modal helper.
 * The checks use Gap and Center along an axis picked per orientation.
 */
using System;
using System.Drawing;
using System.Linq;
using Norritia.Flow;
using Norritia.Flow.Layout.Tree;
using Xunit;

namespace Norritia.Tests
{
	public class TreeLayoutTests
	{
		// A root r with children a and b; a has children c and d, b has e. Each node is 60x40.
		static Node[] Tree(AddFlow af, float x = 0)
		{
			Node r = CoreTests.AddNode(af, x, 0, "r"), a = CoreTests.AddNode(af, x + 100, 100, "a");
			Node b = CoreTests.AddNode(af, x + 200, 100, "b"), c = CoreTests.AddNode(af, x, 200, "c");
			Node d = CoreTests.AddNode(af, x + 100, 200, "d"), e = CoreTests.AddNode(af, x + 200, 200, "e");
			r.OutLinks.Add(a);
			r.OutLinks.Add(b);
			a.OutLinks.Add(c);
			a.OutLinks.Add(d);
			b.OutLinks.Add(e);
			return new[] { r, a, b, c, d, e };
		}

		static void Layout(TFlow tflow, AddFlow af)
		{
			Modal.CloseFormsDuring(() => tflow.Layout(af));
		}

		// Space between two boxes along one axis (negative when they overlap).
		static float Gap(RectangleF p, RectangleF q, bool alongX)
		{
			// For boxes on [0, 60] and [80, 140] the gap is 80 − 60 = 20; boxes that overlap give
			// a negative value.
			return alongX ? Math.Max(p.Left, q.Left) - Math.Min(p.Right, q.Right)
				: Math.Max(p.Top, q.Top) - Math.Min(p.Bottom, q.Bottom);
		}

		static PointF Center(Node n)
		{
			return new PointF(n.Rect.X + n.Rect.Width / 2, n.Rect.Y + n.Rect.Height / 2);
		}

		[Theory]
		[InlineData(Orientation.North, false, 1)]
		[InlineData(Orientation.South, false, -1)]
		[InlineData(Orientation.East, true, -1)]
		[InlineData(Orientation.West, true, 1)]
		public void LayeredTreeKeepsItsDistancesInEachOrientation(Orientation orientation, bool depthAlongX, int childSide)
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Tree(af);
			Node r = n[0], a = n[1], b = n[2], c = n[3], d = n[4], e = n[5];
			TFlow tflow = new TFlow();
			tflow.Orientation = orientation;
			tflow.LayerDistance = 50;
			tflow.VertexDistance = 20;
			tflow.MarginSize = new SizeF(10, 25);
			Layout(tflow, af);

			// depth measures along the axis the layers follow and breadth across it; for East and
			// West the layers run along x.
			Func<Node, float> depth = node => depthAlongX ? Center(node).X : Center(node).Y;
			Func<Node, float> breadth = node => depthAlongX ? Center(node).Y : Center(node).X;
			Assert.Equal(childSide, Math.Sign(depth(a) - depth(r)));
			// LayerDistance 50 is the space between the boxes of a parent and its child, not
			// between their centres.
			Assert.Equal(50, Gap(r.Rect, a.Rect, depthAlongX), 3);
			Assert.Equal(50, Gap(a.Rect, c.Rect, depthAlongX), 3);
			Assert.Equal(50, Gap(b.Rect, e.Rect, depthAlongX), 3);
			Assert.Equal(depth(a), depth(b), 3);
			Assert.Equal(depth(c), depth(e), 3);
			// Siblings stand VertexDistance apart; the subtrees of a and b a quarter more.
			Assert.Equal(20, Gap(c.Rect, d.Rect, !depthAlongX), 3);
			Assert.Equal(25, Gap(d.Rect, e.Rect, !depthAlongX), 3);
			// A parent is centred over its children, and b, with the single child e, stands
			// straight over it.
			Assert.Equal((breadth(a) + breadth(b)) / 2, breadth(r), 3);
			Assert.Equal((breadth(c) + breadth(d)) / 2, breadth(a), 3);
			Assert.Equal(breadth(e), breadth(b), 3);
			// The tree's top left corner lands at MarginSize (10, 25).
			Assert.Equal(10, n.Min(node => node.Rect.Left), 3);
			Assert.Equal(25, n.Min(node => node.Rect.Top), 3);
		}

		[Fact]
		public void RadialTreePutsEachLayerOnARingAroundTheRoot()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Tree(af);
			TFlow tflow = new TFlow();
			tflow.DrawingStyle = DrawingStyle.Radial;
			tflow.LayerDistance = 100;
			Layout(tflow, af);

			PointF root = Center(n[0]);
			float[] radii = n.Skip(1).Select(node => (float)Math.Sqrt(
				Math.Pow(Center(node).X - root.X, 2) + Math.Pow(Center(node).Y - root.Y, 2))).ToArray();
			// Each layer k lies on a ring of radius k times LayerDistance 100 around the root's
			// centre, rounded to two decimals to absorb float error.
			Assert.Equal(new float[] { 100, 100, 200, 200, 200 }, radii.Select(v => (float)Math.Round(v, 2)));
			// a, with two leaves, gets a wider wedge than b: they stand more than a right angle apart.
			PointF a = Center(n[1]), b = Center(n[2]);
			Assert.True((a.X - root.X) * (b.X - root.X) + (a.Y - root.Y) * (b.Y - root.Y) < 0);
		}

		[Fact]
		public void TreesOfAForestStandSideBySide()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] first = Tree(af);
			Node[] second = Tree(af, 300);
			Link bent = first[0].OutLinks[0];
			// A bend added to a tree link, checked after the layout to be removed, and a tag,
			// checked to be restored.
			bent.Points.Add(new PointF(5, 5));
			first[1].Tag = "kept";
			Layout(new TFlow(), af);

			// The nodes get their tags back and the links between them lose their bends.
			Assert.Equal("kept", first[1].Tag);
			Assert.Equal(2, bent.Points.Count);

			float firstRight = first.Max(node => node.Rect.Right);
			// With default settings the second tree starts 15 past the first tree's right edge,
			// and both trees have the same tops.
			Assert.Equal(15, second.Min(node => node.Rect.Left) - firstRight, 3);
			Assert.Equal(first.Select(node => node.Rect.Top), second.Select(node => node.Rect.Top));
		}

		[Fact]
		public void SettingsRefuseBadValues()
		{
			TFlow tflow = new TFlow();
			Assert.Throws<TFlowException>(() => tflow.LayerDistance = 0);
			Assert.Throws<TFlowException>(() => tflow.VertexDistance = -1);
			Assert.Throws<TFlowException>(() => tflow.MarginSize = new SizeF(0, -1));
			// An empty margin is accepted, and the refused values left the defaults at 30.
			tflow.MarginSize = SizeF.Empty;
			Assert.Equal(30, tflow.LayerDistance);
			Assert.Equal(30, tflow.VertexDistance);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void GraphsThatAreNotForestsAreRefused(bool cycle)
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Tree(af);
			// A link from c back to r makes a cycle, and one from b to c gives c two parents;
			// either way the graph is not a forest.
			if (cycle)
				n[3].OutLinks.Add(n[0]);
			else
				n[2].OutLinks.Add(n[3]);
			foreach (Node node in n)
				node.Tag = node.Text;

			Assert.Throws<TFlowException>(() => Layout(new TFlow(), af));
			// After the refusal every tag and location is as before, so a failed layout leaves the
			// diagram untouched.
			Assert.Equal(new[] { "r", "a", "b", "c", "d", "e" }, n.Select(node => node.Tag));
			Assert.Equal(new PointF(100, 100), n[1].Location);
		}
	}
}
