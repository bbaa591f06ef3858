/*
 * Checks that drawing a diagram into a bitmap fills a node's rectangle and that the fill scales
 * with the zoom.
 */
using System.Drawing;
using Norritia.Flow;
using Xunit;

namespace Norritia.Tests
{
	public class PaintTests
	{
		internal static Bitmap Render(AddFlow af)
		{
			Bitmap bmp = new Bitmap(af.Width, af.Height);
			af.DrawToBitmap(bmp, new Rectangle(0, 0, af.Width, af.Height));
			return bmp;
		}

		[Fact]
		public void NodeFillIsDrawnInsideItsRectangleAndFollowsTheZoom()
		{
			AddFlow af = CoreTests.NewFlow();
			Node node = CoreTests.AddNode(af, 20, 20);
			node.Shape = new Shape(ShapeStyle.Rectangle, ShapeOrientation.so_0);
			node.FillColor = Color.Red;

			Bitmap bmp = Render(af);
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(50, 40).ToArgb());
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(100, 80).ToArgb());

			af.Zoom = new Zoom(2, 2);
			bmp = Render(af);
			// At zoom 2 the pixel (100, 80) maps back to (50, 40), inside the node, and (30, 30)
			// maps to (15, 15), left of the node's corner at 20.
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(100, 80).ToArgb());
			Assert.NotEqual(Color.Red.ToArgb(), bmp.GetPixel(30, 30).ToArgb());
		}
	}
}
