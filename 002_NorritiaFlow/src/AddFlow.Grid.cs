namespace Norritia.Flow
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using Norritia.Flow.Properties;

	/// <summary>
	/// The grid that the control draws under the items.
	/// </summary>
	public partial class AddFlow
	{
		// GRID

		private bool				gridDraw;
		private GridStyle			gridStyle	= GridStyle.Pixels;
		private Size				gridSize	= new Size(16, 16);	// in world units
		private Color				gridColor	= Color.Silver;

		/// <summary>
		/// Returns/sets whether the grid is drawn.
		/// </summary>
		[Category("Grid")]
		[Description("Returns/sets whether the grid is drawn")]
		[DefaultValue(false)]
		public bool GridDraw
		{
			get { return gridDraw; }
			set
			{
				gridDraw = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Returns/sets how the grid is drawn: pixels, lines or dotted lines.
		/// </summary>
		[Category("Grid")]
		[Description("Returns/sets how the grid is drawn")]
		[DefaultValue(GridStyle.Pixels)]
		public GridStyle GridStyle
		{
			get { return gridStyle; }
			set
			{
				gridStyle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Returns/sets the horizontal and vertical spacing of the grid. A grid with a zero
		/// spacing is not drawn.
		/// </summary>
		[Category("Grid")]
		[Description("Returns/sets the horizontal and vertical spacing of the grid")]
		public Size GridSize
		{
			get { return gridSize; }
			set
			{
				if (value.Width < 0 || value.Height < 0)
					throw new AddFlowException(Resources.GridSizeCannotBeNegative);
				gridSize = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Returns/sets the color of the grid.
		/// </summary>
		[Category("Grid")]
		[Description("Returns/sets the color of the grid")]
		public Color GridColor
		{
			get { return gridColor; }
			set
			{
				gridColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Draws the grid over the visible part of the diagram. The graphics is in world
		/// coordinates, so the grid scrolls and zooms with the items; its lines and pixels stay
		/// one pixel wide.
		/// </summary>
		internal void DrawGrid(Graphics grfx)
		{
			if (!gridDraw || gridSize.Width == 0 || gridSize.Height == 0)
				return;
			Rectangle rc = GetClientRectangleInWorldCoordinates();
			int left = rc.Left - rc.Left % gridSize.Width;
			int top = rc.Top - rc.Top % gridSize.Height;
			if (gridStyle == GridStyle.Pixels)
			{
				using (Brush brush = new SolidBrush(gridColor))
					for (int x = left; x <= rc.Right; x += gridSize.Width)
						for (int y = top; y <= rc.Bottom; y += gridSize.Height)
							grfx.FillRectangle(brush, x, y, 1 / zoom.X, 1 / zoom.Y);
				return;
			}
			using (Pen pen = new Pen(gridColor, 0))
			{
				if (gridStyle == GridStyle.DottedLines)
					pen.DashStyle = DashStyle.Dot;
				for (int x = left; x <= rc.Right; x += gridSize.Width)
					grfx.DrawLine(pen, x, rc.Top, x, rc.Bottom);
				for (int y = top; y <= rc.Bottom; y += gridSize.Height)
					grfx.DrawLine(pen, rc.Left, y, rc.Right, y);
			}
		}
	}
}
