/*
 * Checks the symmetric layout SFlow on several things: ring and pair groups spaced near
 * VertexDistance and placed from the margin, step events and cancelling, unmoveable nodes,
 * animation, and refusal of bad settings. Each layout goes through a helper that retries it when
 * the reminder ends it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using Norritia.Flow;
using Norritia.Flow.Layout.Symmetric;
using Xunit;

namespace Norritia.Tests
{
	public class SymmetricTests
	{
		static void Layout(SFlow sf, AddFlow af)
		{
			Modal.RetryWhenTheReminderEndsIt(() => sf.Layout(af));
		}

		// Nodes at the given x, y pairs, each linked to the next one.
		static Node[] Chain(AddFlow af, params float[] xy)
		{
			// An odd count of values drops the last one, and each node after the first gets a link
			// from the one before it.
			Node[] nodes = new Node[xy.Length / 2];
			for (int i = 0; i < nodes.Length; i++)
			{
				nodes[i] = CoreTests.AddNode(af, xy[2 * i], xy[2 * i + 1]);
				if (i > 0)
					nodes[i - 1].OutLinks.Add(nodes[i]);
			}
			return nodes;
		}

		static double Distance(Node a, Node b)
		{
			// Distance between node centres, so that nodes of different sizes compare fairly.
			double dx = a.Rect.X + a.Rect.Width / 2 - b.Rect.X - b.Rect.Width / 2;
			double dy = a.Rect.Y + a.Rect.Height / 2 - b.Rect.Y - b.Rect.Height / 2;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		[Fact]
		public void RingAndPairAreLaidOutApartWithinTheMargin()
		{
			AddFlow af = CoreTests.NewFlow();
			// The ring starts as a small pentagon, so that the layout does not depend on chance.
			Node[] ring = Chain(af, 210, 150, 168, 207, 101, 185, 101, 115, 168, 93);
			ring[4].OutLinks.Add(ring[0]);
			Node[] pair = Chain(af, 0, 0, 5, 5);
			Node p = pair[0], q = pair[1];
			Node free = CoreTests.AddNode(af, 5, 5);
			// A node taken out of the layout stays where it was, which the end of the test checks.
			free.Logical = false;

			SFlow sf = new SFlow();
			// Without a random start the result depends only on the starting positions.
			sf.RandomStart = false;
			sf.VertexDistance = 100;
			Layout(sf, af);

			Node[] laid = ring.Concat(new[] { p, q }).ToArray();
			for (int i = 0; i < laid.Length; i++)
				for (int j = i + 1; j < laid.Length; j++)
					Assert.False(laid[i].Rect.IntersectsWith(laid[j].Rect));
			for (int i = 0; i < 5; i++)
				Assert.InRange(Distance(ring[i], ring[(i + 1) % 5]), 90, 150);
			Assert.InRange(Distance(p, q), 90, 150);
			// The ring starts at the margin, the pair one margin to its right.
			Assert.Equal(40, ring.Min(n => n.Rect.Left), 1);
			Assert.Equal(40, ring.Min(n => n.Rect.Top), 1);
			Assert.Equal(ring.Max(n => n.Rect.Right) + 40, Math.Min(p.Rect.Left, q.Rect.Left), 1);
			Assert.Equal(new PointF(5, 5), free.Location);
		}

		[Fact]
		public void StepReportsEachIterationUntilCancelled()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] ring = Chain(af, 0, 10, 10, 10, 20, 10, 30, 10, 40, 10);
			ring[4].OutLinks.Add(ring[0]);
			SFlow sf = new SFlow();
			sf.VertexDistance = 100;
			sf.SendStepEvent = true;
			List<int> iterations = new List<int>();
			sf.Step += (s, e) =>
			{
				iterations.Add(e.Iteration);
				// Cancelling at iteration 2 stops the layout after three reports: 0, 1 and 2.
				e.Cancel.Cancel = e.Iteration == 2;
			};

			Layout(sf, af);

			Assert.Equal(new[] { 0, 1, 2 }, iterations);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void WithoutRandomStartALineStaysALine(bool animation)
		{
			AddFlow af = CoreTests.NewFlow();
			// A pair, laid out first as a group of its own, pulls nothing of the line aside.
			Chain(af, 0, 300, 50, 300);
			Node[] line = Chain(af, 0, 100, 50, 100, 100, 100);
			Node a = line[0], b = line[1], c = line[2];
			SFlow sf = new SFlow();
			sf.VertexDistance = 100;
			sf.RandomStart = false;
			sf.Animation = animation;

			Layout(sf, af);

			// With all starting points on y = 100 and no random start, nothing pushes a node off
			// the line.
			Assert.Equal(a.Location.Y, b.Location.Y, 1);
			Assert.Equal(a.Location.Y, c.Location.Y, 1);
			Assert.True(a.Location.X < b.Location.X && b.Location.X < c.Location.X);
			Assert.InRange(Distance(a, b), 90, 150);
		}

		[Fact]
		public void UnmoveableNodesKeepTheirPlaceAgainstEachOther()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] chain = Chain(af, 10, 10, 100, 200, 310, 30);
			Node a = chain[0], b = chain[1], c = chain[2];
			a.XMoveable = a.YMoveable = c.XMoveable = c.YMoveable = false;
			SFlow sf = new SFlow();
			sf.VertexDistance = 100;
			sf.UnmoveableNodesAccepted = true;

			Layout(sf, af);

			// a and c started at (10, 10) and (310, 30), so their offset of 300 by 20 must
			// survive; b began 90 to the right of a and is expected to move.
			Assert.Equal(300, c.Location.X - a.Location.X, 1);
			Assert.Equal(20, c.Location.Y - a.Location.Y, 1);
			Assert.NotEqual(90, b.Location.X - a.Location.X, 1);
		}

		[Fact]
		public void AnimationMovesTheNodesAtEachStepAndKeepsNodesOfOtherSizesTogether()
		{
			AddFlow af = CoreTests.NewFlow();
			// A 300 by 200 node linked to a small one, to test spacing between nodes of unequal
			// size.
			Node big = new Node(0, 0, 300, 200, null, af.DefNode);
			af.Nodes.Add(big);
			Node small = CoreTests.AddNode(af, 10, 10);
			big.OutLinks.Add(small);
			SFlow sf = new SFlow();
			sf.VertexDistance = 300;
			sf.Animation = true;
			sf.SendStepEvent = true;
			List<double> seen = new List<double>();
			sf.Step += (s, e) => seen.Add(Distance(big, small));

			Layout(sf, af);

			// More than one distinct distance across step events shows the nodes moved between
			// steps rather than only at the end.
			Assert.True(seen.Distinct().Count() > 1);
			Assert.InRange(Distance(big, small), 270, 450);
		}

		[Fact]
		public void BadDistanceOrMarginIsRefused()
		{
			SFlow sf = new SFlow();
			// The refusal's message is a hidden resource that cannot load.
			Assert.Throws<MissingManifestResourceException>(() => sf.VertexDistance = 0);
			Assert.Throws<MissingManifestResourceException>(() => sf.MarginSize = new SizeF(10, -1));
			// The refused values leave the defaults of 30 and 40 by 40.
			Assert.Equal(30f, sf.VertexDistance);
			Assert.Equal(new SizeF(40, 40), sf.MarginSize);
		}
	}
}
