/*
 * Drives the property pages that DlgFlow opens. EditThroughPage arms a timer before the opening
 * call, and the timer's tick edits the page's one PropertyGrid and then clicks its one button.
 * After the page closes, the tests check the edited item or control, that one Undo reverts all the
 * page's changes, and that grid settings show in the pixels that PaintTests.Render returns.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norritia.DlgFlow;
using Norritia.Flow;
using Xunit;

namespace Norritia.Tests
{
	public class DlgFlowTests
	{
		/// <summary>
		/// Opens a page through the call; a timer started before it finds the page, hands its
		/// property grid to the edit and clicks OK, which must close the page.
		/// </summary>
		private static void EditThroughPage(System.Action open, System.Action<PropertyGrid> edit)
		{
			// The page is driven from the timer because the opening call returns only after the
			// page closes, so the timer is started first and polls every 100 ms.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) =>
			{
				PropertyPage page = Application.OpenForms.OfType<PropertyPage>().FirstOrDefault();
				// The page can be listed before it is shown; the tick then waits for a later one.
				if (page == null || !page.Visible)
					return;
				// Stopping first keeps a later tick from editing the page a second time while the
				// edit runs.
				timer.Stop();
				try
				{
					edit(page.Controls.OfType<PropertyGrid>().Single());
				}
				finally
				{
					// The button is clicked even when the edit throws, so the page does not stay
					// open.
					page.Controls.OfType<Button>().Single().PerformClick();
				}
			};
			timer.Start();
			open();
			timer.Dispose();
			// Proves that the click closed the page.
			Assert.Empty(Application.OpenForms.OfType<PropertyPage>());
		}

		private static void Set(PropertyGrid grid, string name, object value)
		{
			// Writes through the same property descriptors that the grid shows, without clicking
			// its cells.
			TypeDescriptor.GetProperties(grid.SelectedObject)[name].SetValue(grid.SelectedObject, value);
		}

		[Fact]
		public void NodePageChangesTheNodeAndOneUndoTakesTheDialogBack()
		{
			AddFlow af = CoreTests.NewFlow();
			Node node = CoreTests.AddNode(af, 10, 10, "a");

			EditThroughPage(() => new DlgFlow.DlgFlow().NodePropertyPage(af, node), grid =>
			{
				Set(grid, "Text", "b");
				Set(grid, "FillColor", Color.Red);
			});
			Assert.Equal("b", node.Text);
			Assert.Equal(Color.Red, node.FillColor);

			// Both changes come back in one Undo, and the node itself stays in the diagram.
			af.Undo();
			Assert.Equal("a", node.Text);
			Assert.Equal(SystemColors.Window, node.FillColor);
			Assert.Equal(1, af.Nodes.Count);
		}

		[Fact]
		public void LinkPageChangesTheLinkAndOneUndoTakesTheDialogBack()
		{
			AddFlow af = CoreTests.NewFlow();
			Link link = CoreTests.AddNode(af, 10, 10).OutLinks.Add(CoreTests.AddNode(af, 200, 10));
			Color color = link.DrawColor;

			EditThroughPage(() => new DlgFlow.DlgFlow().LinkPropertyPage(af, link), grid =>
			{
				Set(grid, "DrawColor", Color.Red);
				Set(grid, "DrawWidth", 3);
			});
			Assert.Equal(Color.Red, link.DrawColor);
			Assert.Equal(3, link.DrawWidth);

			af.Undo();
			Assert.Equal(color, link.DrawColor);
			Assert.Equal(1, link.DrawWidth);
			// The link follows the two nodes in Items, at index 2.
			Assert.Same(link, af.Items[2]);
		}

		[Fact]
		public void GridPageShowsOnlyTheGridAndDrawsItOnTheControl()
		{
			AddFlow af = CoreTests.NewFlow();

			EditThroughPage(() => new DlgFlow.DlgFlow().GridPropertyPage(af), grid =>
			{
				// The walk climbs to the root so that the test can check that Grid is the only
				// category shown.
				GridItem root = grid.SelectedGridItem;
				while (root.Parent != null)
					root = root.Parent;
				Assert.Equal("Grid", root.GridItems.Cast<GridItem>().Single().Label);
				Set(grid, "GridDraw", true);
				Set(grid, "GridStyle", GridStyle.Lines);
				Set(grid, "GridSize", new Size(20, 20));
				Set(grid, "GridColor", Color.Red);
			});
			Bitmap bmp = PaintTests.Render(af);
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(40, 55).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(55, 40).ToArgb());
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(50, 50).ToArgb());
		}

		[Fact]
		public void ControlPageEditsTheControl()
		{
			AddFlow af = CoreTests.NewFlow();

			EditThroughPage(() => new DlgFlow.DlgFlow().AddFlowPropertyPage(af), grid =>
				Set(grid, "BackColor", Color.Yellow));
			// At (50,50) there are no items, so the pixel shows the back colour.
			Assert.Equal(Color.Yellow.ToArgb(), PaintTests.Render(af).GetPixel(50, 50).ToArgb());
		}

		[Fact]
		public void GridIsDrawnUnderTheItemsInItsStyleAndFollowsTheZoom()
		{
			AddFlow af = CoreTests.NewFlow();
			Node node = CoreTests.AddNode(af, 100, 100);
			node.FillColor = Color.Blue;
			af.GridColor = Color.Red;
			af.GridSize = new Size(20, 20);
			Assert.Equal(Color.Red.ToArgb(), af.GridColor.ToArgb());

			// Hidden until GridDraw is set.
			Assert.NotEqual(Color.Red.ToArgb(), PaintTests.Render(af).GetPixel(40, 40).ToArgb());

			af.GridDraw = true;
			Bitmap bmp = PaintTests.Render(af);
			// Before GridStyle is set, the grid shows at (40,40), where two multiples of 20 meet,
			// but not at (40,45), between them.
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(40, 40).ToArgb());
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(40, 45).ToArgb());
			// The node covers 100 to 160 by 100 to 140, so (120,120) lies on the grid yet shows
			// the node's blue: the grid is drawn under the items.
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(120, 120).ToArgb());

			af.GridStyle = GridStyle.Lines;
			af.Zoom = new Zoom(2, 2);
			bmp = PaintTests.Render(af);
			// The line at x = 40 falls on device pixel 79 or 80, as the rasterizer rounds.
			Assert.Contains(Color.Red.ToArgb(), new[] { bmp.GetPixel(79, 45).ToArgb(), bmp.GetPixel(80, 45).ToArgb() });
			// With zoom 2, device (60,45) is logical (30,22.5), off every line, and device
			// (240,250) is logical (120,125), inside the node.
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(60, 45).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(240, 250).ToArgb());
		}

		[Fact]
		public void GridSizeRefusesANegativeSizeAndZeroDrawsNoGrid()
		{
			AddFlow af = CoreTests.NewFlow();
			af.GridDraw = true;
			af.GridColor = Color.Red;
			Assert.Throws<AddFlowException>(() => af.GridSize = new Size(-1, 20));
			// The refused size leaves the default of 16 by 16.
			Assert.Equal(new Size(16, 16), af.GridSize);

			af.GridSize = new Size(0, 20);
			// A zero width is accepted, and (0,0), a multiple of any grid size, shows no grid
			// colour.
			Assert.NotEqual(Color.Red.ToArgb(), PaintTests.Render(af).GetPixel(0, 0).ToArgb());
		}
	}
}
