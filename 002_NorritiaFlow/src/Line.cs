namespace Norritia.Flow
{
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using System.Xml.Schema;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Reflection;
	using System.Collections;

	using System.Text;

	/// <summary>
	/// The <c>Line</c> class is used with the <c>LinkItem</c> class.
	/// </summary>
	/// <remarks>
	/// The LinkItem class draws a line between two nodes using stylized settings in the <c>Line</c> class. The settings for the <c>Line</c> class are defined by the <c>LineStyle</c> enumeration.
	/// </remarks>
	[TypeConverter(typeof(LineConverter))]
	[Serializable]
	public class Line : ICloneable, IXmlSerializable
	{
		internal LineStyle	style;
		internal bool		orthogonalDynamic;
		internal bool		roundedCorner;
		internal bool		doubleLine;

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
		/// Default constructor.
		/// </summary>
		public Line()
		{
			// Reset holds the defaults. They match the DefaultValue attributes, so a designer sees
			// a new Line as default.
			Reset();
		}

		/// <summary>
		/// Constructor for specific line style.
		/// </summary>
		/// <param name="style">the line style</param>
		public Line(LineStyle style)
		{
			this.style = style;
			orthogonalDynamic = false;
			roundedCorner = false;
			doubleLine = false;
		}
		/// <summary>
		/// Constructor for specific line with details for how to style.
		/// </summary>
		/// <param name="style">line style</param>
		/// <param name="orthogonalDynamic">if the lines are orthogonal</param>
		/// <param name="roundedCorner">if the corners are rounded</param>
		public Line(LineStyle style, bool orthogonalDynamic, bool roundedCorner)
		{
			this.style = style;
			this.orthogonalDynamic = orthogonalDynamic;
			this.roundedCorner = roundedCorner;
			doubleLine = false;
		}
		/// <summary>
		/// Constructor for specific line with details on styling.
		/// </summary>
		/// <param name="style">line style</param>
		/// <param name="orthogonalDynamic">if the lines are orthogonal</param>
		/// <param name="roundedCorner">if the corners are rounded</param>
		/// <param name="doubleLine">if the lines are rendered in double</param>
		public Line(LineStyle style, bool orthogonalDynamic, bool roundedCorner, bool doubleLine)
		{
			this.style = style;
			this.orthogonalDynamic = orthogonalDynamic;
			this.roundedCorner = roundedCorner;
			this.doubleLine = doubleLine;
		}
		/// <summary>
		/// Line definition based on a string format.
		/// </summary>
		/// <param name="format">format string to specify properties</param>
		public Line(string format)
		{
			// The expected format is the one ToString writes, for example "Bezier;
			// OrthogonalDynamic = True; RoundedCorner = False; DoubleLine = False". The style name
			// is case-sensitive. A missing part or '=' throws IndexOutOfRangeException, and an
			// unknown style throws ArgumentException.
			string[] elements = format.Split(';');
			this.style = (LineStyle) Enum.Parse(typeof(LineStyle), elements[0].Trim(), false);
			string[] s = elements[1].Split('=');
			// Only the exact text "True" counts as true; anything else, such as "true", gives
			// false.
			this.orthogonalDynamic = s[1].Trim() == bool.TrueString;
			s = elements[2].Split('=');
			this.roundedCorner = s[1].Trim() == bool.TrueString;
			s = elements[3].Split('=');
			this.doubleLine = s[1].Trim() == bool.TrueString;
		}

		// IXmlSerializable methods

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// implementation of IXmlSerializable.
		/// </summary>
		/// <param name="writer">the writer to export to</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Line");

			writer.WriteAttributeString("Style", this.style.ToString());
			writer.WriteAttributeString("OrthogonalDynamic", this.orthogonalDynamic ? "True" : "False");
			writer.WriteAttributeString("RoundedCorner", this.roundedCorner ? "True" : "False");
			writer.WriteAttributeString("DoubleLine", this.doubleLine ? "True" : "False");

			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader)
		{
			style = (LineStyle) Enum.Parse(typeof(LineStyle), reader.GetAttribute("Style"), false);
			// A missing attribute gives null, which reads as false. A missing Style attribute
			// makes Enum.Parse throw.
			orthogonalDynamic = reader.GetAttribute("OrthogonalDynamic") == "True";
			roundedCorner = reader.GetAttribute("RoundedCorner") == "True";
			doubleLine = reader.GetAttribute("DoubleLine") == "True";

			// Moves the reader past the Line element that was read.
			reader.Read();
		}

		/// <summary>
		/// implementation of ICloneable.
		/// </summary>
		public object Clone()
		{
			return new Line(style, orthogonalDynamic, roundedCorner, doubleLine);
		}

		/// <summary>
		/// override of the ToString class.
		/// </summary>
		public override string ToString()
		{
			// The output must stay in the shape the string constructor parses, since LineConverter
			// uses both for designer round-trips.
			StringBuilder str = new StringBuilder("");
			str.Append(style.ToString() + "; ");
			str.Append("OrthogonalDynamic = " + orthogonalDynamic.ToString() + "; ");
			str.Append("RoundedCorner = " + roundedCorner.ToString() + "; ");
			str.Append("DoubleLine = " + doubleLine.ToString());
			return str.ToString();
		}

		// PROPERTIES

		/// <summary>
		/// Returns/sets the style of the line.
		/// </summary>
		/// <remarks>
		/// The line can be any of the type specified in the <c>LineStyle</c> enumeration.
		/// </remarks>
		[Description("Returns/sets the style of the line.")]
		[DefaultValue(LineStyle.Polyline)]
		[NotifyParentProperty(true)]
		public LineStyle Style
		{
			get { return style; }
			set
			{
				if (style != value)
				{
					// BeforeChange fires before the field is written, so listeners can record the
					// old value. AfterChange fires after the write.
					OnBeforeChange(EventArgs.Empty);
					style = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Determines whether the link segments are orthogonal.
		/// </summary>
		[Description("Determines whether the link segments are orthogonal.")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool OrthogonalDynamic
		{
			get { return orthogonalDynamic; }
			set
			{
				if (orthogonalDynamic != value)
				{
					OnBeforeChange(EventArgs.Empty);
					orthogonalDynamic = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Determines whether there is a rounded corner at the intersection point.
		/// </summary>
		/// <remarks>
		/// Set to <c>True</c> to create a rounded corner at the junction of the two segments.
		/// </remarks>
		[Description("Determines whether there is a rounded corner at the intersection point.")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool RoundedCorner
		{
			get { return roundedCorner; }
			set
			{
				if (roundedCorner != value)
				{
					OnBeforeChange(EventArgs.Empty);
					roundedCorner = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Determines whether the link is drawn with a double line.
		/// </summary>
		/// <remarks>
		/// Set to <c>True</c> to create a double line effect for links.
		/// </remarks>
		[Description("Determines whether the link is drawn with a double line.")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool DoubleLine
		{
			get { return doubleLine; }
			set
			{
				if (doubleLine != value)
				{
					OnBeforeChange(EventArgs.Empty);
					doubleLine = value;
					OnAfterChange(EventArgs.Empty);
				}
			}
		}

		// INTERNAL METHODS

		internal new bool Equals (Object obj)
		{
			// This hides object.Equals, so only internal callers that use a Line-typed reference
			// get value equality; collections and object-typed calls still compare references.
			// GetHashCode is not changed to match.
			if (obj is Line)
			{
				Line line = obj as Line;
				return (this.style == line.style && this.orthogonalDynamic == line.orthogonalDynamic && this.roundedCorner == line.roundedCorner && this.doubleLine == line.doubleLine);
			}
			return false;
		}

		internal void Reset ()
		{
			this.style				= LineStyle.Polyline;
			this.orthogonalDynamic	= false;
			this.roundedCorner		= false;
			this.doubleLine			= false;
		}

		// INTERNAL PROPERTIES

		internal bool IsDefault()
		{
			return ((this.style == LineStyle.Polyline) && !this.orthogonalDynamic && !this.roundedCorner && !this.doubleLine);
		}

		internal bool HVStyle
		{
			// HVStyle is true only for HorVer and VerHor. Adding a LineStyle value would make it
			// true unless it is listed here.
			get { return (this.style != LineStyle.Spline && this.style != LineStyle.Bezier && this.style != LineStyle.Database && this.style != LineStyle.Polyline); }
		}

		internal bool CurveStyle
		{
			get { return (this.style == LineStyle.Bezier || this.style == LineStyle.Spline); }
		}

		internal bool Polyline
		{
			// This is true for every style that is not a curve, including Database, HorVer and
			// VerHor, not only for Polyline.
			get { return (this.style != LineStyle.Bezier && this.style != LineStyle.Spline); }
		}

		/// <summary>
		/// Points can be added by hand only to Polyline and Spline links.
		/// </summary>
		internal bool NewPointsAllowed
		{
			get { return (this.style == LineStyle.Polyline || this.style == LineStyle.Spline); }
		}
	}

	/// <summary>
	/// The LineConverter class implements the <c>TypeConverter</c> interface.
	/// </summary>
	internal class LineConverter : ExpandableObjectConverter
	{
		// PUBLIC METHODS

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo info, object value)
		{
			if (value is string)
			{
				try
				{
					return new Line((string) value);
				}
				catch
				{
					// Any parse failure is reported as a single AddFlowException, so the cause is
					// not passed on.
					throw new AddFlowException(Properties.Resources.ArgumentsNotValid);
				}
			}
			return base.ConvertFrom(context, info, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (value is Line)
			{
				Line plotLine = value as Line;

				if (destinationType == typeof(string))
					return plotLine.ToString();

				if (destinationType == typeof(InstanceDescriptor))
				{
					// The order must match the four-argument constructor, so designer-generated
					// code rebuilds the line through it.
					Object[] paleArray	= new Object[]{plotLine.Style, plotLine.OrthogonalDynamic, plotLine.RoundedCorner, plotLine.DoubleLine};
					Type[] typeArray	= new Type[]{typeof(LineStyle), typeof(Boolean), typeof(Boolean), typeof(Boolean)};
					return new InstanceDescriptor(typeof(Line).GetConstructor(typeArray), paleArray);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The designer must supply all four keys. A missing one makes the cast throw.
			return new Line(
			(LineStyle) propertyValues["Style"],
			(bool) propertyValues["OrthogonalDynamic"],
			(bool) propertyValues["RoundedCorner"],
			(bool) propertyValues["DoubleLine"]
			);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
