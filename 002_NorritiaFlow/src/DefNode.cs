/*
 * Stores a full set of node display and behaviour settings (colors, font, shape, shadow, text
 * layout, moving, sizing and linking flags, text, tooltip and url) that can be copied from an
 * existing Node, restored to built-in values, cloned, and saved to or loaded from XML. Each public
 * property setter compares the new value with the stored one and raises the internal Change event
 * only when they differ (by reference for Font, Shape and Shadow). The built-in values are
 * repeated in the field initializers, Reset, IsDefault, WriteXml's omission tests and the
 * DefaultValue attributes and ShouldSerialize methods, so a change to one default has to be made
 * in all of them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Norritia.Flow.Properties;
namespace Norritia.Flow
{
	/// <summary>
	/// Defines default properties for links and nodes.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DefNode : ICloneable, IXmlSerializable
	{
		
		/// <summary>
		/// The fields are internal, so code elsewhere in the assembly can read and write them
		/// directly, which skips the setters' range checks and does not raise Change.
		/// </summary>
		internal bool hidden;
		internal bool ownerDraw;
		/// <summary>
		/// Starts as the shared Control.DefaultFont reference; IsDefault and ShouldSerializeFont
		/// compare against it with Equals rather than by reference.
		/// </summary>
		internal Font font = Control.DefaultFont;
		internal DockStyle dock;
		/// <summary>
		/// Color equality includes known-color identity as well as ARGB, so a color built with
		/// Color.FromArgb from the same ARGB value as SystemColors.WindowText does not count as the
		/// default and is written to XML.
		/// </summary>
		internal Color textColor = SystemColors.WindowText,
			drawColor = SystemColors.WindowText,
			fillColor = SystemColors.Window,
			gradientColor = SystemColors.Control;
		internal LinearGradientMode gradientMode = LinearGradientMode.BackwardDiagonal;
		internal BackMode backMode;
		internal DashStyle dashStyle;
		internal bool
			logical = true,
			selectable = true,
			labelEdit = true,
			transparent,
			gradient,
			highlightChildren = true,
			removeChildren = true;
		internal AttachmentStyle attachmentStyle = AttachmentStyle.Item;
		internal int drawWidth = 1;
		internal bool
			xMoveable = true,
			yMoveable = true,
			xSizeable = true,
			ySizeable = true,
			inLinkable = true,
			outLinkable = true;
		/// <summary>
		/// Each instance starts with its own Shape and Shadow, which IsDefault, WriteXml and
		/// ReadXml all work on in place.
		/// </summary>
		internal Shape shape = new Shape();
		internal Shadow shadow = new Shadow();
		internal Alignment alignment = Alignment.CenterMIDDLE;
		internal AutoSize autoSize;
		internal ImagePosition imagePosition = ImagePosition.RelativeToText;
		internal StringTrimming trimming;
		/// <summary>
		/// The TextMargin setter keeps each dimension within 0 to 50; this initializer, Reset and
		/// ReadXml assign it directly.
		/// </summary>
		internal Size textMargin = new Size(0, 0);
		internal int imageIndex = -1;
		internal PointF imageLocation = new PointF(0f, 0f);
		internal string text, tooltip, url;
		/// <summary>
		/// Raised by every setter that actually changes a value, and by Reset and the
		/// ResetDrawColor, ResetFillColor, ResetTextColor, ResetGradientColor, ResetShadow,
		/// ResetShape and ResetTextMargin methods; being internal, only code in this assembly can
		/// subscribe.
		/// </summary>
		internal delegate void ChangeEventHandler(object sender, EventArgs e);
		internal event ChangeEventHandler Change;
		internal void OnChange(EventArgs e)
		{
			// Nothing happens when no handler is attached.
			if (Change != null) Change(this, e);
		}
		#region Constructors
		/// <summary>
		/// Initializes a new default properties instance.
		/// </summary>
		public DefNode() { }
		/// <summary>
		/// Initializes a new default properties instance, with the properties set with the specified node.
		/// </summary>
		public DefNode(Node node)
		{
			// A null node gives the built-in values. No handler can be attached during
			// construction yet, so the Change raised by Reset reaches no one.
			if (node == null) Reset();
			else InitWithNode(node);
		}
		#endregion
		#region Functionality
		/// <summary>
		/// Puts every field back to the same values as the field initializers and as the tests in
		/// IsDefault. ResetTextMargin raises Change on its own as well, so listeners can hear more
		/// than one notification from a single Reset.
		/// </summary>
		internal void Reset()
		{
			shape = new Shape();
			shadow = new Shadow();
			gradientMode = LinearGradientMode.BackwardDiagonal;
			dashStyle = DashStyle.Solid;
			drawWidth = 1;
			backMode = BackMode.Transparent;
			attachmentStyle = AttachmentStyle.Item;
			dock = DockStyle.None;
			alignment = Alignment.CenterMIDDLE;
			autoSize = AutoSize.None;
			imagePosition = ImagePosition.RelativeToText;
			trimming = StringTrimming.None;
			ResetTextMargin();
			imageIndex = -1;
			imageLocation = new PointF(0f, 0f);
			// Flags whose built-in value is false are cleared here, and those whose built-in value
			// is true are set on the next line.
			hidden = transparent = gradient = ownerDraw = false;
			logical = selectable = labelEdit = xMoveable = yMoveable = xSizeable = ySizeable = inLinkable = outLinkable = highlightChildren = removeChildren = true;
			text = tooltip = url = null;
			textColor = drawColor = SystemColors.WindowText;
			fillColor = SystemColors.Window;
			gradientColor = SystemColors.Control;
			font = Control.DefaultFont;
			OnChange(EventArgs.Empty);
		}
		/// <summary>
		/// Copies every setting from the node without going through the setters, so no validation
		/// runs and Change is not raised. The Font reference is shared with the node, while Shadow
		/// and Shape are cloned so later edits to the node's shape or shadow do not reach this
		/// instance.
		/// </summary>
		internal void InitWithNode(Node node)
		{
			font = node.font;
			fillColor = node.fillColor;
			drawColor = node.drawColor;
			textColor = node.textColor;
			gradientColor = node.gradientColor;
			gradientMode = node.gradientMode;
			hidden = node.hidden;
			logical = node.logical;
			selectable = node.selectable;
			ownerDraw = node.ownerDraw;
			xMoveable = node.xMoveable;
			yMoveable = node.yMoveable;
			xSizeable = node.xSizeable;
			ySizeable = node.ySizeable;
			inLinkable = node.inLinkable;
			outLinkable = node.outLinkable;
			transparent = node.transparent;
			gradient = node.gradient;
			backMode = node.backMode;
			labelEdit = node.labelEdit;
			highlightChildren = node.highlightChildren;
			removeChildren = node.removeChildren;

			attachmentStyle = node.attachmentStyle;
			alignment = node.alignment;
			autoSize = node.autoSize;
			imagePosition = node.imagePosition;
			dock = node.dock;
			shadow = (Shadow)node.shadow.Clone();
			shape = (Shape)node.shape.Clone();
			trimming = node.trimming;
			drawWidth = node.drawWidth;
			dashStyle = node.dashStyle;
			textMargin = node.textMargin;
			imageIndex = node.imageIndex;
			imageLocation = node.imageLocation;
			text = node.text;
			tooltip = node.tooltip;
			url = node.url;
		}
		/// <summary>
		/// True only when every field matches its built-in value. An empty string counts the same
		/// as null for text, tooltip and url, matching WriteXml, which writes neither. For example,
		/// setting only DrawWidth to 2 makes this false.
		/// </summary>
		internal bool IsDefault()
		{
			return (textColor.Equals(SystemColors.WindowText) && drawColor.Equals(SystemColors.WindowText) && fillColor.Equals(SystemColors.Window) && gradientColor.Equals(SystemColors.Control) && gradientMode == LinearGradientMode.BackwardDiagonal && dashStyle == DashStyle.Solid && drawWidth == 1 && shape.IsDefault() && shadow.IsDefault() && backMode == BackMode.Transparent && attachmentStyle == AttachmentStyle.Item && dock == DockStyle.None && alignment == Alignment.CenterMIDDLE && autoSize == AutoSize.None && imagePosition == ImagePosition.RelativeToText && trimming == StringTrimming.None && !ShouldSerializeTextMargin() && font.Equals(Control.DefaultFont) && !hidden && !transparent && !gradient && logical && selectable && !ownerDraw && highlightChildren && removeChildren && labelEdit && xMoveable && yMoveable && xSizeable && ySizeable && inLinkable && outLinkable && imageIndex == -1 && !ShouldSerializeImageLocation() && ((text == null || text == "") && (url == null || url == "") && (tooltip == null || tooltip == "")));
		}
		#endregion
		#region Public members
		/// <summary>
		/// Produces an independent copy. Font, Shape and Shadow are cloned, and everything else is
		/// a value type or an immutable string. The copy starts with no Change subscribers, because
		/// the event is not copied.
		/// </summary>
		public object Clone()
		{
			DefNode node = new DefNode();
			node.font = (Font)font.Clone();
			node.textColor = textColor;
			node.drawColor = drawColor;
			node.fillColor = fillColor;
			node.gradientColor = gradientColor;
			node.hidden = hidden;
			node.logical = logical;
			node.selectable = selectable;
			node.ownerDraw = ownerDraw;
			node.highlightChildren = highlightChildren;
			node.removeChildren = removeChildren;
			node.labelEdit = labelEdit;
			node.transparent = transparent;
			node.gradient = gradient;
			node.xMoveable = xMoveable;
			node.yMoveable = yMoveable;
			node.xSizeable = xSizeable;
			node.ySizeable = ySizeable;
			node.inLinkable = inLinkable;
			node.outLinkable = outLinkable;
			node.gradientMode = gradientMode;
			node.backMode = backMode;
			node.attachmentStyle = attachmentStyle;
			node.dock = dock;
			node.dashStyle = dashStyle;
			node.drawWidth = drawWidth;
			node.shape = (Shape)shape.Clone();
			node.shadow = (Shadow)shadow.Clone();
			node.alignment = alignment;
			node.autoSize = autoSize;
			node.imagePosition = imagePosition;
			node.trimming = trimming;
			node.textMargin = textMargin;
			node.imageIndex = imageIndex;
			node.imageLocation = imageLocation;
			node.text = text;
			node.tooltip = tooltip;
			node.url = url;
			return node;
		}

		/// <summary>
		/// The XML layout is defined entirely by WriteXml and ReadXml, so no schema object is
		/// supplied.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Writes one DefaultNode element holding a child only for each setting that differs from
		/// its built-in value. ReadXml parses the same element names and formats.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("DefaultNode");
			// Colors are written as the signed decimal form of their 32-bit ARGB value, so opaque
			// red (Color.Red) is written as -65536.
			if (ShouldSerializeFont()) AddFlow.FontToXML(writer, font);
			if (ShouldSerializeFillColor()) writer.WriteElementString("FillColor", fillColor.ToArgb().ToString());
			if (ShouldSerializeDrawColor()) writer.WriteElementString("DrawColor", drawColor.ToArgb().ToString());
			if (ShouldSerializeTextColor()) writer.WriteElementString("TextColor", textColor.ToArgb().ToString());
			if (ShouldSerializeGradientColor()) writer.WriteElementString("GradientColor", gradientColor.ToArgb().ToString());
			// Shape and Shadow write their own child elements, and ReadXml hands those elements
			// back to them.
			if (ShouldSerializeShape()) shape.WriteXml(writer);
			if (ShouldSerializeShadow()) shadow.WriteXml(writer);
			// Enum settings are written by member name and read back with Enum.Parse, so renaming
			// an enum member breaks loading of files saved earlier.
			if (autoSize != AutoSize.None) writer.WriteElementString("AutoSize", autoSize.ToString());
			if (alignment != Alignment.CenterMIDDLE) writer.WriteElementString("Alignment", alignment.ToString());
			if (imagePosition != ImagePosition.RelativeToText) writer.WriteElementString("ImagePosition", imagePosition.ToString());
			if (drawWidth != 1) writer.WriteElementString("DrawWidth", drawWidth.ToString());
			if (dashStyle != DashStyle.Solid) writer.WriteElementString("DashStyle", dashStyle.ToString());
			if (attachmentStyle != AttachmentStyle.Item) writer.WriteElementString("AttachmentStyle", attachmentStyle.ToString());
			if (dock != DockStyle.None) writer.WriteElementString("Dock", dock.ToString());
			// The margin is written as an element carrying only attributes, Width first and then
			// Height. ReadXml reads them by position, so this order has to stay as it is.
			if (ShouldSerializeTextMargin())
			{
				writer.WriteStartElement("TextMargin");
				writer.WriteAttributeString("Width", textMargin.Width.ToString());
				writer.WriteAttributeString("Height", textMargin.Height.ToString());
				writer.WriteEndElement();
			}

			if (backMode != BackMode.Transparent) writer.WriteElementString("BackMode", backMode.ToString());
			if (trimming != StringTrimming.None) writer.WriteElementString("Trimming", trimming.ToString());
			if (gradientMode != LinearGradientMode.BackwardDiagonal) writer.WriteElementString("GradientMode", gradientMode.ToString());
			// Each flag is written only when it differs from its built-in value. True-by-default
			// flags are written as "False", and false-by-default flags as "True".
			if (hidden) writer.WriteElementString("Hidden", "True");
			if (transparent) writer.WriteElementString("Transparent", "True");
			if (gradient) writer.WriteElementString("Gradient", "True");
			if (!logical) writer.WriteElementString("Logical", "False");
			if (!selectable) writer.WriteElementString("Selectable", "False");
			if (ownerDraw) writer.WriteElementString("OwnerDraw", "True");
			if (!xMoveable) writer.WriteElementString("XMoveable", "False");
			if (!yMoveable) writer.WriteElementString("YMoveable", "False");
			if (!xSizeable) writer.WriteElementString("XSizeable", "False");
			if (!ySizeable) writer.WriteElementString("YSizeable", "False");
			if (!inLinkable) writer.WriteElementString("InLinkable", "False");
			if (!outLinkable) writer.WriteElementString("OutLinkable", "False");
			if (!labelEdit) writer.WriteElementString("LabelEdit", "False");
			if (!highlightChildren) writer.WriteElementString("HighlightChildren", "False");
			if (!removeChildren) writer.WriteElementString("RemoveChildren", "False");
			if (imageIndex != -1) writer.WriteElementString("ImageIndex", imageIndex.ToString());
			// X is written before Y, and ReadXml relies on that attribute order. XmlConvert
			// formats the floats in a culture-independent form that XmlConvert.ToSingle reads
			// back.
			if (ShouldSerializeImageLocation())
			{
				writer.WriteStartElement("ImageLocation");
				writer.WriteAttributeString("X", XmlConvert.ToString(imageLocation.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(imageLocation.Y));
				writer.WriteEndElement();
			}

			// Null and empty strings are both omitted, so after a load they keep whatever value
			// the instance already had.
			if ((text != null) && (text.Length > 0)) writer.WriteElementString("Text", text);
			if ((tooltip != null) && (tooltip.Length > 0)) writer.WriteElementString("Tooltip", tooltip);
			if ((url != null) && (url.Length > 0)) writer.WriteElementString("Url", url);
			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader)
		{
			// WriteXml omits every element whose value equals the default, so a missing element
			// leaves that field as it already was. Load into a fresh or reset instance to get
			// exactly the saved state. An instance with every value at its default is written as an
			// empty element, which is read past, leaving the reader on the next sibling.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			// Elements may appear in any order because each one is matched by name. If a name
			// repeats, the later value wins.
			reader.ReadStartElement();
			// The loop runs while the reader sits on a child element and stops when it reaches the
			// closing DefaultNode tag, which is consumed after the loop.
			while (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "Font":
						{
							// The font helper reads the Font element, and the extra Read moves the
							// reader on to the next node.
							font = AddFlow.XMLToFont(reader);
							reader.Read();
							break;
						}
					case "FillColor":
						{
							reader.ReadStartElement();
							// Parses the decimal ARGB integer written by WriteXml. Color.FromArgb
							// gives an unnamed color, so even a value equal to a system color's
							// ARGB will not Equal that system color afterwards.
							fillColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						}
					case "DrawColor":
						{
							reader.ReadStartElement();
							drawColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						}
					case "TextColor":
						{
							reader.ReadStartElement();
							textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						}
					case "GradientColor":
						{
							reader.ReadStartElement();
							gradientColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
							reader.ReadEndElement();
							break;
						}
					case "Shape":
						{
							// Reads into the existing Shape object rather than replacing it. The
							// loop then continues from wherever Shape.ReadXml leaves the reader.
							shape.ReadXml(reader);
							break;
						}
					case "Shadow":
						{
							shadow.ReadXml(reader);
							break;
						}
					case "AutoSize":
						{
							reader.ReadStartElement();
							// Enum.Parse throws if the text does not name a member of the enum,
							// which aborts the whole load.
							autoSize = (AutoSize)Enum.Parse(typeof(AutoSize), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "Alignment":
						{
							reader.ReadStartElement();
							alignment = (Alignment)Enum.Parse(typeof(Alignment), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "ImagePosition":
						{
							reader.ReadStartElement();
							imagePosition = (ImagePosition)Enum.Parse(typeof(ImagePosition), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "Trimming":
						{
							reader.ReadStartElement();
							trimming = (StringTrimming)Enum.Parse(typeof(StringTrimming), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "GradientMode":
						{
							reader.ReadStartElement();
							gradientMode = (LinearGradientMode)Enum.Parse(typeof(LinearGradientMode), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "BackMode":
						{
							reader.ReadStartElement();
							backMode = (BackMode)Enum.Parse(typeof(BackMode), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "DashStyle":
						{
							reader.ReadStartElement();
							dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "AttachmentStyle":
						{
							reader.ReadStartElement();
							attachmentStyle = (AttachmentStyle)Enum.Parse(typeof(AttachmentStyle), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "Dock":
						{
							reader.ReadStartElement();
							dock = (DockStyle)Enum.Parse(typeof(DockStyle), reader.ReadString());
							reader.ReadEndElement();
							break;
						}
					case "DrawWidth":
						{
							// ReadElementContentAsInt reads the element's text as an integer and
							// moves past the end tag, so no extra Read is needed. It also bypasses
							// the DrawWidth setter, so a negative value in the file is accepted.
							drawWidth = reader.ReadElementContentAsInt();
							break;
						}
					case "ImageIndex":
						{
							imageIndex = reader.ReadElementContentAsInt();
							break;
						}
					case "ImageLocation":
						{
							// Attribute 0 is taken as X and attribute 1 as Y, matching the write
							// order. The element has no content, so a single Read moves past it.
							imageLocation = new PointF(XmlConvert.ToSingle(reader.GetAttribute(0)), XmlConvert.ToSingle(reader.GetAttribute(1)));
							reader.Read();
							break;
						}
					case "TextMargin":
						{
							// Width and Height are taken by position, matching the write order.
							// The 0 to 50 limit enforced by the TextMargin setter is not applied
							// here.
							textMargin = new Size(XmlConvert.ToInt32(reader.GetAttribute(0)), XmlConvert.ToInt32(reader.GetAttribute(1)));
							reader.Read();
							break;
						}
					case "Selectable":
						{
							reader.ReadStartElement();
							// Only the exact text "True" sets the flag. Any other text, including
							// "true", clears it.
							selectable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "Hidden":
						{
							reader.ReadStartElement();
							hidden = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "Transparent":
						{
							reader.ReadStartElement();
							transparent = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "OwnerDraw":
						{
							reader.ReadStartElement();
							ownerDraw = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "Logical":
						{
							reader.ReadStartElement();
							logical = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "Gradient":
						{
							reader.ReadStartElement();
							gradient = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "XMoveable":
						{
							reader.ReadStartElement();
							xMoveable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "YMoveable":
						{
							reader.ReadStartElement();
							yMoveable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "XSizeable":
						{
							reader.ReadStartElement();
							xSizeable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "YSizeable":
						{
							reader.ReadStartElement();
							ySizeable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "InLinkable":
						{
							reader.ReadStartElement();
							inLinkable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "OutLinkable":
						{
							reader.ReadStartElement();
							outLinkable = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "LabelEdit":
						{
							reader.ReadStartElement();
							labelEdit = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "HighlightChildren":
						{
							reader.ReadStartElement();
							highlightChildren = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "RemoveChildren":
						{
							reader.ReadStartElement();
							removeChildren = reader.ReadString() == "True";
							reader.ReadEndElement();
							break;
						}
					case "Text":
						{
							// ReadElementContentAsString returns the element's text and moves the
							// reader past its end tag.
							text = reader.ReadElementContentAsString();
							break;
						}
					case "Tooltip":
						{
							tooltip = reader.ReadElementContentAsString();
							break;
						}
					case "Url":
						{
							url = reader.ReadElementContentAsString();
							break;
						}
					default:
						{
							// An unrecognized element is skipped entirely, including its children,
							// so files that carry extra elements still load.
							reader.ReadOuterXml();
							break;
						}
				}
			}
			// Consumes the closing DefaultNode tag, leaving the reader on whatever follows it.
			reader.ReadEndElement();
		}
		/// <summary>
		/// <para>Returns/sets a flag indicating whether, by default, the children are highlighted when a node is selected</para>
		/// </summary>
		[Category("Behavior"), Description("Returns/sets a flag indicating whether, by default, the children are highlighted when a node is selected"), DefaultValue(true)]
		public bool HighlightChildren
		{
			get { return highlightChildren; }
			// The value is stored and Change raised only when it differs from the current one, so
			// assigning the same value is silent.
			set
			{
				if (highlightChildren != value)
				{
					highlightChildren = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets a flag indicating whether, by default, the children are highlighted when a node is selected</para>
		/// </summary>
		[Category("Behavior"), Description("Returns/sets a flag indicating whether, by default, the children are highlighted when a node is selected"), DefaultValue(true)]
		public bool RemoveChildren
		{
			get { return removeChildren; }
			set
			{
				if (removeChildren != value)
				{
					removeChildren = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default attachment style for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default attachment style for nodes."), NotifyParentProperty(true), DefaultValue(AttachmentStyle.Item)]
		public AttachmentStyle AttachmentStyle
		{
			get { return attachmentStyle; }
			set
			{
				if (attachmentStyle != value)
				{
					attachmentStyle = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default dock style for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default dock style for nodes."), NotifyParentProperty(true), DefaultValue(DockStyle.None)]
		public DockStyle Dock
		{
			get { return dock; }
			set
			{
				if (dock != value)
				{
					dock = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default font used for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default font used for nodes."), NotifyParentProperty(true)]
		public Font Font
		{
			get { return font; }
			set
			{
				// The comparison is by reference, so assigning a different Font object with
				// identical settings still raises Change.
				if (!object.ReferenceEquals(font, value))
				{
					font = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default font used for nodes.</para>
		/// </summary>
		public void ResetFont()
		{
			font = System.Windows.Forms.Control.DefaultFont;
		}
		/// <summary>
		/// Font has no DefaultValue attribute, so the designer relies on this method and on
		/// ResetFont, which it finds by their names. WriteXml uses the same test to decide whether
		/// to write the font.
		/// </summary>
		public bool ShouldSerializeFont()
		{
			return !font.Equals(System.Windows.Forms.Control.DefaultFont);
		}
		/// <summary>
		/// <para>Returns/sets the default drawing color used for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default drawing color used for nodes."), NotifyParentProperty(true)]
		public Color DrawColor
		{
			get { return drawColor; }
			set
			{
				// The Color != operator uses the same identity rule as Equals, so replacing a
				// system color with an unnamed color of the same ARGB value still counts as a
				// change.
				if (drawColor != value)
				{
					drawColor = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default drawing color used for nodes.</para>
		/// </summary>
		public void ResetDrawColor()
		{
			drawColor = SystemColors.WindowText;
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeDrawColor()
		{
			return !drawColor.Equals(SystemColors.WindowText);
		}
		/// <summary>
		/// <para>Returns/sets the default node filling color.</para>
		/// </summary>
		[Description("Returns/sets the default node filling color."), NotifyParentProperty(true)]
		public Color FillColor
		{
			get { return fillColor; }
			set
			{
				if (fillColor != value)
				{
					fillColor = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default filling color used for nodes.</para>
		/// </summary>
		public void ResetFillColor()
		{
			fillColor = SystemColors.Window;
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeFillColor()
		{
			return !fillColor.Equals(SystemColors.Window);
		}
		/// <summary>
		/// <para>Returns/sets the default text color used for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default text color used for nodes."), NotifyParentProperty(true)]
		public Color TextColor
		{
			get { return textColor; }
			set
			{
				if (textColor != value)
				{
					textColor = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default text color used for nodes.</para>
		/// </summary>
		public void ResetTextColor()
		{
			textColor = SystemColors.WindowText;
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeTextColor()
		{
			return !textColor.Equals(SystemColors.WindowText);
		}
		/// <summary>
		/// <para>Returns/sets the default gradient color used for nodes.</para>
		/// </summary>
		[Description("Returns/sets the default gradient color used for nodes."), NotifyParentProperty(true)]
		public Color GradientColor
		{
			get { return gradientColor; }
			set
			{
				if (gradientColor != value)
				{
					gradientColor = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default gradient color used for nodes.</para>
		/// </summary>
		public void ResetGradientColor()
		{
			gradientColor = SystemColors.Control;
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeGradientColor()
		{
			return !gradientColor.Equals(SystemColors.Control);
		}

		/// <summary>
		/// <para>Returns/sets the default node direction of the linear gradient.</para>
		/// </summary>
		[Description("Returns/sets the default node direction of the linear gradient."), NotifyParentProperty(true), DefaultValue(LinearGradientMode.BackwardDiagonal)]
		public LinearGradientMode GradientMode
		{
			get { return gradientMode; }
			set
			{
				if (gradientMode != value)
				{
					gradientMode = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default node shadow.</para>
		/// </summary>
		[Description("Returns/sets the default node shadow."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Shadow Shadow
		{
			get { return shadow; }
			set
			{
				// The comparison is by reference, so assigning the object this instance already
				// holds does nothing, while any other Shadow raises Change.
				if (!object.ReferenceEquals(shadow, value))
				{
					shadow = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default node shadow.</para>
		/// </summary>
		public void ResetShadow()
		{
			// Resets the current Shadow in place instead of assigning a new one, then notifies
			// listeners.
			shadow.Reset();
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeShadow()
		{
			return !shadow.IsDefault();
		}

		/// <summary>
		/// <para>Returns/sets the default node shape.</para>
		/// </summary>
		[Description("Returns/sets the default node shape."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Shape Shape
		{
			get { return shape; }
			set
			{
				// Same reference rule as the Shadow setter: only a different Shape object raises
				// Change.
				if (!object.ReferenceEquals(shape, value))
				{
					shape = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default node shape.</para>
		/// </summary>
		public void ResetShape()
		{
			// Resets the current Shape in place, then notifies listeners.
			shape.Reset();
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeShape()
		{
			return !shape.IsDefault();
		}

		/// <summary>
		/// <para>Returns/sets the default background mode used for the text of nodes.</para>
		/// </summary>
		[Description("Returns/sets the default background mode used for the text of nodes."), NotifyParentProperty(true), DefaultValue(BackMode.Transparent)]
		public BackMode BackMode
		{
			get { return backMode; }
			set
			{
				if (backMode != value)
				{
					backMode = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default node AutoSize style.</para>
		/// </summary>
		[Description("Returns/sets the default node AutoSize style."), NotifyParentProperty(true), DefaultValue(AutoSize.None)]
		public AutoSize AutoSize
		{
			get { return autoSize; }
			set
			{
				if (autoSize != value)
				{
					autoSize = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default node text alignment style.</para>
		/// </summary>
		[Description("Returns/sets the default node text alignment style."), NotifyParentProperty(true), DefaultValue(Alignment.CenterMIDDLE)]
		public Alignment Alignment
		{
			get { return alignment; }
			set
			{
				if (alignment != value)
				{
					alignment = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default position of an image in a node.</para>
		/// </summary>
		[Description("Returns/sets the default position of an image in a node."), NotifyParentProperty(true), DefaultValue(ImagePosition.RelativeToText)]
		public ImagePosition ImagePosition
		{
			get { return imagePosition; }
			set
			{
				if (imagePosition != value)
				{
					imagePosition = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default width of the pen used to draw nodes.</para>
		/// </summary>
		[Description("Returns/sets the default width of the pen used to draw nodes."), NotifyParentProperty(true), DefaultValue(1)]
		public int DrawWidth
		{
			get { return drawWidth; }
			set
			{
				// A negative width throws before anything changes, leaving the old value in place.
				// Zero is accepted.
				if (value < 0) throw new AddFlowException(Resources.DrawWidthCannotBeNegative);
				else if (drawWidth != value)
				{
					drawWidth = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default margins used to display the text inside nodes.</para>
		/// </summary>
		[Description("Returns/sets the default margins used to display the text inside nodes."), NotifyParentProperty(true)]
		public Size TextMargin
		{
			get { return textMargin; }
			set
			{
				// Both dimensions must lie within 0 to 50 inclusive. For example, (50, 0) is
				// accepted and (10, 51) throws without changing the stored margin.
				if ((value.Width < 0) || (value.Width > 50) || (value.Height < 0) || (value.Height > 50))
					throw new AddFlowException(Resources.TextMarginLimits);
				else if (textMargin != value)
				{
					textMargin = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the default margins used to display the text inside nodes.</para>
		/// </summary>
		public void ResetTextMargin()
		{
			textMargin = new Size(0, 0);
			OnChange(EventArgs.Empty);
		}
		public bool ShouldSerializeTextMargin()
		{
			// True when either dimension is nonzero. WriteXml and IsDefault also use this test.
			return (textMargin.Width != 0) || (textMargin.Height != 0);
		}
		/// <summary>
		/// <para>Returns/sets the default style (solid, dot, ...) of the pen used to draw nodes.</para>
		/// </summary>
		[Description("Returns/sets the default style (solid, dot, ...) of the pen used to draw nodes."), NotifyParentProperty(true), DefaultValue(DashStyle.Solid)]
		public DashStyle DashStyle
		{
			get { return dashStyle; }
			set
			{
				// A request for DashStyle.Custom is ignored, so the current style stays and no
				// event is raised.
				if ((dashStyle != value) && (value != DashStyle.Custom))
				{
					dashStyle = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, the text of the nodes is editable or not.</para>
		/// </summary>
		[Description("Determines whether, by default, the text of the nodes is editable or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool LabelEdit
		{
			get { return labelEdit; }
			set
			{
				if (labelEdit != value)
				{
					labelEdit = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the default string trimming of the text in nodes.</para>
		/// </summary>
		[Description("Returns/sets the default string trimming of the text in nodes."), NotifyParentProperty(true), DefaultValue(StringTrimming.None)]
		public StringTrimming Trimming
		{
			get { return trimming; }
			set
			{
				if (trimming != value)
				{
					trimming = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes are hidden or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are hidden or not."), NotifyParentProperty(true), DefaultValue(false)]
		public bool Hidden
		{
			get { return hidden; }
			set
			{
				if (hidden != value)
				{
					hidden = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes are selectable or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are selectable or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool Selectable
		{
			get { return selectable; }
			set
			{
				if (selectable != value)
				{
					selectable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes are logical or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are logical or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool Logical
		{
			get { return logical; }
			set
			{
				if (logical != value)
				{
					logical = value;
					OnChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// <para>Determines whether, by default, nodes are ownerdraw or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are ownerdraw or not."), NotifyParentProperty(true), DefaultValue(false)]
		public bool OwnerDraw
		{
			get { return ownerDraw; }
			set
			{
				if (ownerDraw != value)
				{
					ownerDraw = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes are transparent or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are transparent or not."), NotifyParentProperty(true), DefaultValue(false)]
		public bool Transparent
		{
			get { return transparent; }
			set
			{
				if (transparent != value)
				{
					transparent = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes are filled with a linear gradient color.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes are filled with a linear gradient color."), NotifyParentProperty(true), DefaultValue(false)]
		public bool Gradient
		{
			get { return gradient; }
			set
			{
				if (gradient != value)
				{
					gradient = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes can be moved horizontally or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes can be moved horizontally or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool XMoveable
		{
			get { return xMoveable; }
			set
			{
				if (xMoveable != value)
				{
					xMoveable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes can be moved vertically or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes can be moved vertically or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool YMoveable
		{
			get { return yMoveable; }
			set
			{
				if (yMoveable != value)
				{
					yMoveable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes can be resized horizontally or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes can be resized horizontally or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool XSizeable
		{
			get { return xSizeable; }
			set
			{
				if (xSizeable != value)
				{
					xSizeable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes can be resized vertically or not.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes can be resized vertically or not."), NotifyParentProperty(true), DefaultValue(true)]
		public bool YSizeable
		{
			get { return ySizeable; }
			set
			{
				if (ySizeable != value)
				{
					ySizeable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes accept incoming links.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes accept incoming links."), NotifyParentProperty(true), DefaultValue(true)]
		public bool InLinkable
		{
			get { return inLinkable; }
			set
			{
				if (inLinkable != value)
				{
					inLinkable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Determines whether, by default, nodes accept outgoing links.</para>
		/// </summary>
		[Description("Determines whether, by default, nodes accept outgoing links."), NotifyParentProperty(true), DefaultValue(true)]
		public bool OutLinkable
		{
			get { return outLinkable; }
			set
			{
				if (outLinkable != value)
				{
					outLinkable = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the index of the image used by default for nodes.</para>
		/// </summary>
		[Description("Returns/sets the index of the image used by default for nodes."), NotifyParentProperty(true), DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				// No range check is made. -1 is the value that IsDefault and WriteXml treat as the
				// built-in one.
				if (imageIndex != value)
				{
					imageIndex = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the relative location of the image in the node.</para>
		/// </summary>
		[Description("Returns/sets the relative location of the image in the node."), NotifyParentProperty(true)]
		public PointF ImageLocation
		{
			get { return imageLocation; }
			set
			{
				// PointF inequality compares both coordinates, so moving only Y still raises
				// Change.
				if (imageLocation != value)
				{
					imageLocation = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Resets the relative location of the image in the node.</para>
		/// </summary>
		public void ResetImageLocation()
		{
			imageLocation = new PointF(0f, 0f);
		}
		/// <summary>
		/// Designer and XML writing both use this test. It is true when either coordinate is
		/// nonzero, for example (0, 2.5).
		/// </summary>
		public bool ShouldSerializeImageLocation()
		{
			return ((imageLocation.X != 0f) || (!(imageLocation.Y == 0f)));
		}
		/// <summary>
		/// <para>Returns/sets the text used by default for nodes.</para>
		/// </summary>
		[Description("Returns/sets the text used by default for nodes."), NotifyParentProperty(true), DefaultValue((string)null)]
		public string Text
		{
			get { return text; }
			set
			{
				// String inequality compares contents. Changing null to "" counts as a change and
				// raises Change, even though IsDefault and WriteXml treat both as empty.
				if (text != value)
				{
					text = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the tooltip used by default for nodes.</para>
		/// </summary>
		[Description("Returns/sets the tooltip used by default for nodes."), NotifyParentProperty(true), DefaultValue((string)null)]
		public string Tooltip
		{
			get { return tooltip; }
			set
			{
				// Same content comparison as Text: an equal string raises nothing, while null and
				// "" count as different.
				if (tooltip != value)
				{
					tooltip = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// <para>Returns/sets the url used by default for nodes.</para>
		/// </summary>
		[Description("Returns/sets the url used by default for nodes."), NotifyParentProperty(true), DefaultValue((string)null)]
		public string Url
		{
			get { return url; }
			set
			{
				// Same content comparison as Text. An empty url is neither written to XML nor
				// counted against IsDefault.
				if (url != value)
				{
					url = value;
					OnChange(EventArgs.Empty);
				}
			}
		}
		#endregion
	}
}
