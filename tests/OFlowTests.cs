/*
 * Checks the orthogonal layout OFlow in three ways: one layout in each orientation snaps nodes to
 * a grid, sizes them from it and routes links on axis-aligned segments; bad settings are refused
 * and the defaults stay; repeated layouts now and then bring up a reminder form. The first test
 * runs its layout through the Modal helper, while the reminder test finds and closes the form
 * itself with a timer.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norritia.Flow;
using Norritia.Flow.Layout.Orthogonal;
using Xunit;
using Orientation = Norritia.Flow.Layout.Orthogonal.Orientation;

namespace Norritia.Tests
{
	public class OFlowTests
	{
		[Theory]
		[InlineData(Orientation.North)]
		[InlineData(Orientation.East)]
		[InlineData(Orientation.South)]
		[InlineData(Orientation.West)]
		public void LayoutPutsNodesOnTheGridAndLinksOnHorizontalAndVerticalSegments(Orientation orientation)
		{
			AddFlow af = CoreTests.NewFlow();
			Node a = CoreTests.AddNode(af, 10, 10);
			Node b = CoreTests.AddNode(af, 200, 10);
			Node c = CoreTests.AddNode(af, 10, 200);
			Node d = CoreTests.AddNode(af, 200, 200);
			a.OutLinks.Add(b);
			b.OutLinks.Add(c);
			c.OutLinks.Add(d);
			d.OutLinks.Add(a);
			Link loop = d.OutLinks.Add(d);
			// Offset of the self link's middle point from d, kept so the end of the test can show
			// the loop moved by just as much as d did.
			SizeF bend = new SizeF(loop.Points[1]) - new SizeF(d.Location);
			OFlow oflow = new OFlow();
			oflow.GridSize = new SizeF(50, 30);
			oflow.NodeSizeRatio = 40;
			oflow.Orientation = orientation;

			Modal.CloseFormsDuring(() => oflow.Layout(af));

			foreach (Node node in af.Nodes)
			{
				// NodeSizeRatio 40 of a 50 by 30 grid gives 20 by 12, so each node takes that
				// share of a cell.
				Assert.Equal(new SizeF(20, 12), node.Size);
				// Every node lies a whole number of grid steps from a, so all nodes share one
				// grid.
				Assert.Equal(0, (node.Location.X - a.Location.X) % 50);
				Assert.Equal(0, (node.Location.Y - a.Location.Y) % 30);
				foreach (Node other in af.Nodes)
					Assert.True(node == other || !node.Rect.IntersectsWith(other.Rect));
			}
			foreach (Link link in af.Items.OfType<Link>().Where(l => l != loop))
			{
				Assert.Equal(LineStyle.Polyline, link.Line.Style);
				for (int i = 0; i + 1 < link.Points.Count; i++)
					Assert.True(link.Points[i].X == link.Points[i + 1].X || link.Points[i].Y == link.Points[i + 1].Y);
				// Each end lies on the border of its own node, whichever way the layout ran it.
				Assert.True(RectangleF.Inflate(link.Org.Rect, 0.5f, 0.5f).Contains(link.Points[0]));
				Assert.True(RectangleF.Inflate(link.Dst.Rect, 0.5f, 0.5f).Contains(link.Points[link.Points.Count - 1]));
			}
			// A self link is left out of the layout but moves with its node.
			Assert.Equal(bend, new SizeF(loop.Points[1]) - new SizeF(d.Location));
		}

		[Fact]
		public void BadSizesAndRatiosAreRefused()
		{
			OFlow oflow = new OFlow();
			// Zero or negative sizes and a ratio outside 1 to 100 throw, and the asserts below
			// show that a refused value leaves the default in place.
			Assert.Throws<OFlowException>(() => oflow.GridSize = new SizeF(0, 10));
			Assert.Throws<OFlowException>(() => oflow.GridSize = new SizeF(10, -1));
			Assert.Throws<OFlowException>(() => oflow.NodeSizeRatio = 0);
			Assert.Throws<OFlowException>(() => oflow.NodeSizeRatio = 101);
			Assert.Throws<OFlowException>(() => oflow.MarginSize = new SizeF(-1, 0));
			Assert.Equal(new SizeF(40, 40), oflow.GridSize);
			Assert.Equal(50, oflow.NodeSizeRatio);
			oflow.NodeSizeRatio = 100;
			oflow.MarginSize = SizeF.Empty;
			Assert.Equal(SizeF.Empty, oflow.MarginSize);
		}

		[Fact]
		public void UnlicensedLayoutNowAndThenShowsAReminderThatOnlyItsLateButtonCloses()
		{
			AddFlow af = CoreTests.NewFlow();
			CoreTests.AddNode(af, 10, 10).OutLinks.Add(CoreTests.AddNode(af, 200, 10));
			OFlow oflow = new OFlow();
			bool opened = false, closedByButton = false;
			int disabledTicks = 0;
			// A Windows Forms timer, whose ticks arrive only while a message loop runs, such as
			// that of a form shown during the layout.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) =>
			{
				foreach (Form form in Reminders())
				{
					opened = true;
					Button ok = form.Controls.OfType<Button>().Single();
					// An enabled button is clicked; while it stays disabled the ticks are counted,
					// and after 30 of them (about three seconds at 100 ms) the form is closed
					// directly so the test cannot hang.
					if (ok.Enabled)
					{
						closedByButton = true;
						ok.PerformClick();
					}
					else if (++disabledTicks > 30)
						form.Close();
				}
			};
			timer.Start();
			int calls = 0;
			try
			{
				// One call in seven on average; 200 calls without it would be a fault, not luck.
				while (!opened && calls < 200)
				{
					oflow.Layout(af);
					calls++;
				}
			}
			finally
			{
				// Stopped in finally so the timer cannot fire into later tests, even when a layout
				// throws.
				timer.Stop();
				timer.Dispose();
			}
			Assert.True(opened);
			Assert.True(closedByButton);
			Assert.NotEqual(0, disabledTicks);
			Assert.Empty(Reminders());
		}

		static Form[] Reminders()
		{
			// Reminder forms are told apart from other open forms by coming from the assembly that
			// holds OFlow.
			return Application.OpenForms.Cast<Form>().Where(f => f.GetType().Assembly == typeof(OFlow).Assembly).ToArray();
		}
	}
}
