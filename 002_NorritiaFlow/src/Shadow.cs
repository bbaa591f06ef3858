namespace Norritia.Flow
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	using Norritia.Flow.Properties;

	/// <summary>
	/// The <c>Shadow</c> class describes the shadow drawn under a node or a link.
	/// </summary>
	/// <remarks>
	/// The shadow is the outline of the item, offset by <c>Size</c> in the direction given by
	/// <c>Style</c> and painted with <c>Color</c>.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Shadow : ICloneable, IXmlSerializable
	{
		internal ShadowStyle	style;
		internal Color			color;
		internal Size			size;

		// EVENTS

		internal delegate void BeforeChangeEventHandler(Object sender, EventArgs e);
		internal event BeforeChangeEventHandler BeforeChange;

		internal delegate void AfterChangeEventHandler(Object sender, EventArgs e);
		internal event AfterChangeEventHandler AfterChange;

		internal virtual void OnBeforeChange(EventArgs e)
		{
			if (BeforeChange != null)
				BeforeChange(this, e);
		}
		internal virtual void OnAfterChange(EventArgs e)
		{
			if (AfterChange != null)
				AfterChange(this, e);
		}

		// CONSTRUCTORS

		/// <summary>
		/// Default constructor: no shadow, in the gray text colour, offset by an eighth of the
		/// system icon size (the values that Node and Link give a new item).
		/// </summary>
		public Shadow()
		{
			Reset();
		}

		/// <summary>
		/// Constructor for a specific shadow.
		/// </summary>
		/// <param name="style">the shadow style</param>
		/// <param name="color">the shadow colour</param>
		/// <param name="size">the offset of the shadow</param>
		public Shadow(ShadowStyle style, Color color, Size size)
		{
			this.style = style;
			this.color = color;
			this.size = size;
		}

		// IXmlSerializable methods

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// implementation of IXmlSerializable.
		/// </summary>
		/// <param name="writer">the writer to export to</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Shadow");

			writer.WriteAttributeString("Style", style.ToString());
			writer.WriteAttributeString("Color", color.ToArgb().ToString());
			writer.WriteAttributeString("Width", size.Width.ToString());
			writer.WriteAttributeString("Height", size.Height.ToString());

			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader)
		{
			style = (ShadowStyle) Enum.Parse(typeof(ShadowStyle), reader.GetAttribute("Style"), false);
			color = Color.FromArgb(XmlConvert.ToInt32(reader.GetAttribute("Color")));
			size = new Size(XmlConvert.ToInt32(reader.GetAttribute("Width")), XmlConvert.ToInt32(reader.GetAttribute("Height")));

			// Moves the reader past the Shadow element that was read.
			reader.Read();
		}

		/// <summary>
		/// implementation of ICloneable.
		/// </summary>
		public object Clone()
		{
			return new Shadow(style, color, size);
		}

		// PROPERTIES

		/// <summary>
		/// Returns/sets the style of the shadow.
		/// </summary>
		[Description("Returns/sets the style of the shadow.")]
		[DefaultValue(ShadowStyle.None)]
		[NotifyParentProperty(true)]
		public ShadowStyle Style
		{
			get { return style; }
			set
			{
				if (style != value)
				{
					OnBeforeChange(EventArgs.Empty);
					style = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns/sets the colour of the shadow.
		/// </summary>
		[Description("Returns/sets the colour of the shadow.")]
		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return color; }
			set
			{
				if (color != value)
				{
					OnBeforeChange(EventArgs.Empty);
					color = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns/sets the offset of the shadow.
		/// </summary>
		[Description("Returns/sets the offset of the shadow.")]
		[NotifyParentProperty(true)]
		public Size Size
		{
			get { return size; }
			set
			{
				if (value.Width < 0 || value.Height < 0)
					throw new AddFlowException(Resources.ShadowSizeCannotBeNegative);
				if (size != value)
				{
					OnBeforeChange(EventArgs.Empty);
					size = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		// INTERNAL METHODS

		internal new bool Equals (Object obj)
		{
			// Value equality for internal callers, as in Line and Arrow.
			if (obj is Shadow)
			{
				Shadow shadow = obj as Shadow;
				return (this.style == shadow.style && this.color == shadow.color && this.size == shadow.size);
			}
			return false;
		}

		internal void Reset ()
		{
			this.style	= ShadowStyle.None;
			this.color	= SystemColors.GrayText;
			this.size	= new Size(SystemInformation.IconSize.Width / 8, SystemInformation.IconSize.Height / 8);
		}

		internal bool IsDefault()
		{
			return Equals(new Shadow());
		}

		/// <summary>
		/// Paints the shadow of a path: the path is offset by Size towards the side given by Style,
		/// then filled, or outlined with a pen of the given width.
		/// </summary>
		internal void Draw(Graphics grfx, GraphicsPath path, bool filled, float width)
		{
			float dx = (style == ShadowStyle.LeftTop || style == ShadowStyle.LeftBottom) ? -size.Width : size.Width;
			float dy = (style == ShadowStyle.LeftTop || style == ShadowStyle.RightTop) ? -size.Height : size.Height;

			GraphicsPath shadowPath = (GraphicsPath) path.Clone();
			Matrix matrix = new Matrix();
			matrix.Translate(dx, dy);
			shadowPath.Transform(matrix);
			if (filled)
				grfx.FillPath(new SolidBrush(color), shadowPath);
			else
				grfx.DrawPath(new Pen(color, width), shadowPath);
			shadowPath.Dispose();
		}
	}
}
