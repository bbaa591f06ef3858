using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Norritia.Flow;
using Norritia.Flow.Router;
using Xunit;

namespace Norritia.Tests
{
	public class RouterTests
	{
		// a and b face each other across c, which stands between them.
		private static Link LinkAcross(out Node c)
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 20, 130);
			Node b = CoreTests.AddNode(af, 320, 130);
			c = CoreTests.AddNode(af, 150, 80);
			c.Size = new SizeF(60, 140);
			Link link = a.OutLinks.Add(b);
			link.AdjustOrg = true;
			link.AdjustDst = true;
			return link;
		}

		private static PointF[] Points(Link link)
		{
			return link.Points.Cast<PointF>().ToArray();
		}

		private static bool OnBorder(RectangleF rc, PointF pt)
		{
			bool inX = pt.X >= rc.Left && pt.X <= rc.Right;
			bool inY = pt.Y >= rc.Top && pt.Y <= rc.Bottom;
			return (inX && (pt.Y == rc.Top || pt.Y == rc.Bottom)) || (inY && (pt.X == rc.Left || pt.X == rc.Right));
		}

		[Fact]
		public void RouteGoesAroundTheNodeBetweenTheEnds()
		{
			Node c;
			Link link = LinkAcross(out c);
			RouteFlow router = new RouteFlow();
			router.Grain = 4;
			router.MinDistance = 40;

			router.FindRoute(link);

			PointF[] pts = Points(link);
			Assert.True(pts.Length > 2);
			Assert.True(OnBorder(link.Org.Rect, pts[0]));
			Assert.True(OnBorder(link.Dst.Rect, pts[pts.Length - 1]));
			// Every segment is straight and keeps half the minimum distance away from c.
			RectangleF around = c.Rect;
			around.Inflate(20, 20);
			for (int i = 0; i < pts.Length - 1; i++)
			{
				Assert.True(pts[i].X == pts[i + 1].X || pts[i].Y == pts[i + 1].Y);
				RectangleF seg = RectangleF.FromLTRB(System.Math.Min(pts[i].X, pts[i + 1].X), System.Math.Min(pts[i].Y, pts[i + 1].Y),
					System.Math.Max(pts[i].X, pts[i + 1].X), System.Math.Max(pts[i].Y, pts[i + 1].Y));
				Assert.False(around.IntersectsWith(seg), "segment " + i + " passes near c");
			}
		}

		[Fact]
		public void StepReportsEachPositionAndCancelStopsEachAttempt()
		{
			Node c;
			Link link = LinkAcross(out c);
			RouteFlow router = new RouteFlow();
			router.SendStepEvent = true;
			List<PointF> positions = new List<PointF>();
			bool cancel = false;
			router.Step += (s, e) => { positions.Add(e.Position); e.Cancel.Cancel = cancel; };

			router.FindRoute(link);
			PointF[] routed = Points(link);
			Assert.Contains(routed[routed.Length - 1], positions);

			// Cancelled at its first move, each of the four attempts ends within that iteration
			// (at most two moves) and fails, so the points stay.
			positions.Clear();
			cancel = true;
			link.Points.Clear();
			PointF[] before = Points(link);
			router.FindRoute(link);
			Assert.InRange(positions.Count, 4, 8);
			Assert.Equal(before, Points(link));
		}

		[Theory]
		// A fixed side: the route leaves from the top of the origin.
		[InlineData(StartingMethod.TopSide, 330, 50)]
		// The destination lies West and below: the best horizontal side is the bottom one.
		[InlineData(StartingMethod.BestHorizontalSide, 330, 90)]
		public void StartingMethodChoosesTheSideTheRouteLeavesFrom(StartingMethod method, float x, float y)
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 300, 50);
			Node b = CoreTests.AddNode(af, 50, 150);
			Link link = a.OutLinks.Add(b);
			link.AdjustOrg = true;
			link.AdjustDst = true;
			RouteFlow router = new RouteFlow();
			router.StartingMethod = method;

			router.FindRoute(link);

			Assert.Equal(new PointF(x, y), link.Points[0]);
		}

		[Fact]
		public void LinkWhoseEndsAreNotAdjustedIsLeftAsItIs()
		{
			Node c;
			Link link = LinkAcross(out c);
			link.AdjustDst = false;
			PointF[] before = Points(link);

			new RouteFlow().FindRoute(link);

			Assert.Equal(before, Points(link));
		}
	}
}
