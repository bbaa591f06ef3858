using System.Drawing;
using System.Linq;
using System.Resources;
using Norritia.Flow;
using Norritia.Flow.Layout.SP;
using Xunit;

namespace Norritia.Tests
{
	public class SPFlowTests
	{
		static void Layout(SPFlow sp, AddFlow af)
		{
			Modal.RetryWhenTheReminderEndsIt(() => sp.Layout(af));
		}

		/// <summary>
		/// s to t through a and through b in parallel, beside a direct link s to t.
		/// </summary>
		static Node[] Diamond(AddFlow af)
		{
			Node[] n = "s a b t".Split().Select((text, i) => CoreTests.AddNode(af, 10 + 70 * i, 10, text)).ToArray();
			n[0].OutLinks.Add(n[1]);
			n[0].OutLinks.Add(n[2]);
			n[1].OutLinks.Add(n[3]);
			n[2].OutLinks.Add(n[3]);
			n[0].OutLinks.Add(n[3]);
			return n;
		}

		static PointF Center(Node node)
		{
			return new PointF(node.Rect.X + node.Rect.Width / 2, node.Rect.Y + node.Rect.Height / 2);
		}

		static PointF At(PointF p, SizeF main, float m, SizeF cross, float c)
		{
			return new PointF(p.X + main.Width * m + cross.Width * c, p.Y + main.Height * m + cross.Height * c);
		}

		static PointF[] Points(Link link)
		{
			return Enumerable.Range(0, link.Points.Count).Select(i => link.Points[i]).ToArray();
		}

		[Theory]
		[InlineData(Orientation.North, 0, 1, 1, 0)]
		[InlineData(Orientation.South, 0, -1, -1, 0)]
		[InlineData(Orientation.West, 1, 0, 0, -1)]
		[InlineData(Orientation.East, -1, 0, 0, 1)]
		public void BusDrawingPutsLayersApartAndRoutesLinksInTheirColumns(Orientation orientation, int mx, int my, int cx, int cy)
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Diamond(af);
			Layout(new SPFlow { Orientation = orientation }, af);

			// Main runs from source to sink, cross from the first parallel branch to the next.
			SizeF main = new SizeF(mx, my), cross = new SizeF(cx, cy);
			PointF s = Center(n[0]), t = Center(n[3]);
			Assert.Equal(new SizeF(20, 20), n[0].Rect.Size);
			Assert.Equal(At(s, main, 80, cross, 0), Center(n[1]));
			Assert.Equal(At(s, main, 80, cross, 80), Center(n[2]));
			Assert.Equal(At(s, main, 160, cross, 0), t);
			// The bus below s, then the link's own column down to the bus above its target.
			Assert.Equal(new[] { At(s, main, 10, cross, 0), At(s, main, 30, cross, 0), At(s, main, 30, cross, 80), At(s, main, 70, cross, 80) },
				Points(n[0].OutLinks[1]));
			Assert.Equal(new[] { At(s, main, 10, cross, 0), At(s, main, 30, cross, 0), At(s, main, 30, cross, -80),
				At(t, main, -30, cross, -80), At(t, main, -30, cross, 0), At(t, main, -10, cross, 0) },
				Points(n[0].OutLinks[2]));
		}

		[Fact]
		public void StraightLinesAndVisibilityDrawingAddNoBends()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Diamond(af);
			SPFlow sp = new SPFlow { DrawingStyle = DrawingStyle.StraightLine, LayerDistance = 100, VertexDistance = 60 };
			Layout(sp, af);
			Assert.Equal(new PointF(60, 100), Center(n[2]) - new SizeF(Center(n[0])));
			Assert.All(af.Items.OfType<Link>(), link => Assert.Equal(2, link.Points.Count));

			// A node without links, which has no columns, keeps the size of one vertex.
			Node lone = CoreTests.AddNode(af, 300, 200);
			// A visibility drawing stretches source and sink across the columns of their links,
			// which run straight between the facing sides (here, West, from left to right).
			sp.DrawingStyle = DrawingStyle.VisibilityDrawing;
			sp.Orientation = Orientation.West;
			Layout(sp, af);
			Assert.Equal(new SizeF(20, 140), n[0].Rect.Size);
			Assert.Equal(new SizeF(20, 20), n[1].Rect.Size);
			Assert.Equal(new SizeF(20, 20), lone.Rect.Size);
			foreach (Link link in af.Items.OfType<Link>())
			{
				PointF[] points = Points(link);
				Assert.Equal(new[] { link.Org.Rect.Right, link.Dst.Rect.Left }, points.Select(p => p.X));
				Assert.Equal(points[0].Y, points[1].Y);
				Assert.InRange(points[0].Y, link.Dst.Rect.Top, link.Dst.Rect.Bottom);
			}
		}

		[Fact]
		public void SeparateComponentsStandSideBySide()
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10), b = CoreTests.AddNode(af, 10, 100);
			Node c = CoreTests.AddNode(af, 10, 200), d = CoreTests.AddNode(af, 10, 300);
			Node e = CoreTests.AddNode(af, 10, 400);
			a.OutLinks.Add(b);
			c.OutLinks.Add(d);
			Layout(new SPFlow(), af);
			Assert.Equal(new PointF(a.Rect.Right + 40, a.Rect.Top), c.Rect.Location);
			Assert.Equal(c.Rect.Location + new SizeF(0, 80), d.Rect.Location);
			// A node without links is a series of its own.
			Assert.Equal(new PointF(c.Rect.Right + 40, c.Rect.Top), e.Rect.Location);
		}

		[Fact]
		public void CyclicAndNonSeriesParallelGraphsAreRefusedAndLeaveNothingBehind()
		{
			AddFlow af = CoreTests.NewFlow();
			Node[] n = Diamond(af);
			SPFlow sp = new SPFlow();

			// The refusals' texts are hidden too, so they surface as MissingManifestResourceException.
			Link back = n[3].OutLinks.Add(n[0]);
			Assert.Contains("get_Acyclic", Assert.Throws<MissingManifestResourceException>(() => Layout(sp, af)).StackTrace);
			back.Remove();
			Link bridge = n[1].OutLinks.Add(n[2]);
			Assert.Contains("get_SP", Assert.Throws<MissingManifestResourceException>(() => Layout(sp, af)).StackTrace);
			Assert.Equal(new PointF(80, 10), n[1].Rect.Location);

			bridge.Remove();
			Layout(sp, af);
			Assert.Equal(new PointF(80, 0), Center(n[2]) - new SizeF(Center(n[1])));
		}
	}
}
