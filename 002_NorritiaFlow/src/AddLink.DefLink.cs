using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Norritia.Flow.Properties;

namespace Norritia.Flow {

    /// <summary>
    /// Defines the default attributes for a link.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class describes the default properties for a <see cref="Link"/> instance.
    /// When a link hast its own property, this one is used for drawing and interacting with the link.
    /// Else, the corresponding property of the layout <see cref="DefLink"/> instance is used.
    /// For example, if a link doesn't have its own font, it uses the one defined in the
    /// layout <see cref="DefLink"/> instance.
    /// </para>
    /// <para>
    /// This class is mostly a container for default property values, and doesn't contain any code.
    /// This may change in future versions.
    /// You generally don't have to instantiate objects of this class.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DefLink : ICloneable, IXmlSerializable {

        // ==================== INTERNAL FIELDS ====================

        internal Font font = Control.DefaultFont;
        internal Color textColor = SystemColors.WindowText;
        internal Color drawColor = SystemColors.WindowText;

        internal bool hidden;
        internal bool logical = true;
        internal bool selectable = true;
        internal bool ownerDraw;
        internal bool highlightChildren = true;
        internal bool removeChildren = true;

        internal DashStyle dashStyle;
        internal int drawWidth = 1;
        internal BackMode backMode;
        internal Jump jump;

        internal ConnectionStyle connectionStyleOrg;
        internal ConnectionStyle connectionStyleDst;

        internal Line line = new Line();
        internal Shadow shadow = new Shadow();
        internal LineCap startCap;
        internal LineCap endCap;

        internal CustomLineCap customStartCap;
        internal CustomLineCap customEndCap;

        internal Arrow arrowDst = new Arrow();
        internal Arrow arrowOrg = new Arrow();
        internal Arrow arrowMid = new Arrow();

        internal bool rigid;
        internal bool adjustOrg;
        internal bool adjustDst;

        internal bool orientedText;
        internal bool stretchable = true;

        internal string text;
        internal string tooltip;
        internal string url;

        // ==================== CONSTRUCTORS ====================

        /// <summary>
        /// Constructs a new DefLink instance with its default properties.
        /// </summary>
        public DefLink() {
            // The destination arrow defaults to ArrowStyle.Arrow while the origin and middle
            // arrows keep the Arrow defaults, so checks on arrowDst use IsDefault2 and Reset2
            // rather than IsDefault and Reset.
            arrowDst.style = ArrowStyle.Arrow;
        }

        /// <summary>
        /// Constructs a new DefLink instance with the specified link.
        /// </summary>
        public DefLink(Link link) {
            // A null link gives the reset state, which also raises Change; no handler can be
            // attached yet inside the constructor, so nothing is notified.
            if (link == null)
                Reset();
            else
                InitWithLink(link);
        }

        // ==================== METHODS ====================

        internal void Reset() {
            dashStyle = DashStyle.Solid;
            drawWidth = 1;
            jump = Jump.None;
            line = new Line();
            shadow = new Shadow();
            startCap = LineCap.Flat;
            endCap = LineCap.Flat;
            customStartCap = null;
            customEndCap = null;
            arrowDst = new Arrow();
            arrowDst.style = ArrowStyle.Arrow;
            arrowOrg = new Arrow();
            arrowMid = new Arrow();
            backMode = BackMode.Transparent;
            connectionStyleOrg = ConnectionStyle.EveryWhere;
            connectionStyleDst = ConnectionStyle.EveryWhere;
            hidden = false;
            logical = true;
            selectable = true;
            ownerDraw = false;
            highlightChildren = true;
            removeChildren = true;
            rigid = false;
            adjustOrg = false;
            adjustDst = false;
            orientedText = false;
            stretchable = true;
            text = null;
            tooltip = null;
            url = null;

            textColor = SystemColors.WindowText;
            drawColor = SystemColors.WindowText;
            font = Control.DefaultFont;
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Copies every setting from the link. Value fields and strings are assigned as is, while
        /// shadow, arrows, line and custom caps are cloned so later edits to the link do not reach
        /// this instance.
        /// </summary>
        internal void InitWithLink(Link link) {
            // The font is shared by reference with the link, not cloned as in Clone.
            font = link.font;
            drawColor = link.drawColor;
            textColor = link.textColor;

            hidden = link.hidden;
            logical = link.logical;
            selectable = link.selectable;
            ownerDraw = link.ownerDraw;
            backMode = link.backMode;
            rigid = link.rigid;
            adjustOrg = link.adjustOrg;
            adjustDst = link.adjustDst;
            orientedText = link.orientedText;
            stretchable = link.stretchable;
            highlightChildren = link.highlightChildren;
            removeChildren = link.removeChildren;

            startCap = link.startCap;
            endCap = link.endCap;
            // When the link has no custom cap, the field keeps its current value instead of being
            // set to null, so a cap left from earlier use survives the copy.
            if (link.customStartCap != null)
                customStartCap = (CustomLineCap)link.customStartCap.Clone();
            if (link.customEndCap != null)
                customEndCap = (CustomLineCap)link.customEndCap.Clone();

            shadow = (Shadow)link.shadow.Clone();
            arrowDst = (Arrow)link.arrowDst.Clone();
            arrowOrg = (Arrow)link.arrowOrg.Clone();
            arrowMid = (Arrow)link.arrowMid.Clone();
            line = (Line)link.line.Clone();

            jump = link.jump;
            connectionStyleOrg = link.connectionStyleOrg;
            connectionStyleDst = link.connectionStyleDst;
            drawWidth = link.drawWidth;
            dashStyle = link.dashStyle;
            text = link.text;
            tooltip = link.tooltip;
            url = link.url;
        }

        /// <summary>
        /// Must stay in step with Reset: every field Reset assigns is tested here against the same
        /// value. Empty strings count as default, just as null does, matching WriteXml, which skips
        /// both.
        /// </summary>
        internal bool IsDefault() {
            return textColor.Equals(SystemColors.WindowText) && drawColor.Equals(SystemColors.WindowText)
                && dashStyle == DashStyle.Solid && drawWidth == 1 && jump == Jump.None
                && connectionStyleOrg == ConnectionStyle.EveryWhere && connectionStyleDst == ConnectionStyle.EveryWhere
                && line.IsDefault() && shadow.IsDefault() && startCap == LineCap.Flat && endCap == LineCap.Flat
                && customStartCap == null && customEndCap == null
                && arrowDst.IsDefault2() && arrowOrg.IsDefault() && arrowMid.IsDefault()
                && backMode == BackMode.Transparent && font.Equals(Control.DefaultFont)
                && !hidden && logical && selectable && !ownerDraw && highlightChildren && removeChildren
                && !rigid && !adjustOrg && !adjustDst && !orientedText && stretchable
                && (text == null || text == "") && (url == null || url == "") && (tooltip == null || tooltip == "");
        }

        /// <summary>
        /// Creates a copy of this instance
        /// </summary>
        /// <remarks>
        /// This method was not intented to be called directly. It is required by <see cref="ICloneable"/>
        /// interface.
        /// </remarks>
        public object Clone() {
            // The new instance starts from the constructor defaults, then every field is
            // overwritten, so any field added later must be copied here too or it silently keeps
            // its default.
            DefLink dl = new DefLink();
            // The font is cloned, so disposing the font of one copy leaves the other usable.
            dl.font = (Font)font.Clone();

            dl.textColor = textColor;
            dl.drawColor = drawColor;

            dl.hidden = hidden;
            dl.logical = logical;
            dl.selectable = selectable;
            dl.ownerDraw = ownerDraw;
            dl.highlightChildren = highlightChildren;
            dl.removeChildren = removeChildren;

            dl.dashStyle = dashStyle;
            dl.drawWidth = drawWidth;
            dl.backMode = backMode;
            dl.jump = jump;

            dl.connectionStyleOrg = connectionStyleOrg;
            dl.connectionStyleDst = connectionStyleDst;

            dl.line = (Line)line.Clone();
            dl.shadow = (Shadow)shadow.Clone();
            dl.startCap = startCap;
            dl.endCap = endCap;

            // Custom caps are shared by reference here, unlike InitWithLink, which clones them;
            // changing a shared cap affects both instances.
            dl.customStartCap = customStartCap;
            dl.customEndCap = customEndCap;

            dl.arrowDst = (Arrow)arrowDst.Clone();
            dl.arrowOrg = (Arrow)arrowOrg.Clone();
            dl.arrowMid = (Arrow)arrowMid.Clone();

            dl.rigid = rigid;
            dl.adjustOrg = adjustOrg;
            dl.adjustDst = adjustDst;

            dl.orientedText = orientedText;
            dl.stretchable = stretchable;

            dl.text = text;
            dl.tooltip = tooltip;
            dl.url = url;
            return dl;
        }

        /// <summary>
        /// This method always return null
        /// </summary>
        /// <remarks>
        /// This method was not intented to be called directly. It is required by <see cref="IXmlSerializable"/> interface,
        /// which is used for serialization of the document.
        /// </remarks>
        public System.Xml.Schema.XmlSchema GetSchema() {
            return null;
        }

        /// <summary>
        /// Write XML representation of this instance.
        /// </summary>
        /// <remarks>
        /// This method was not intented to be called directly. It is required by <see cref="IXmlSerializable"/> interface,
        /// which is used for serialization of the document.
        /// </remarks>
        public void WriteXml(XmlWriter writer) {
            // Only values that differ from their defaults are written, so a reader must begin from
            // defaults for an omitted element to mean the default.
            writer.WriteStartElement("DefaultLink");

            if (ShouldSerializeFont()) AddFlow.FontToXML(writer, font);

            if (ShouldSerializeDrawColor()) writer.WriteElementString("DrawColor", drawColor.ToArgb().ToString());

            if (ShouldSerializeTextColor()) writer.WriteElementString("TextColor", textColor.ToArgb().ToString());

            // Zero is compared instead of the named default value; this matches Reset only while
            // the default member of each enum has the value zero.
            if (connectionStyleOrg != 0) writer.WriteElementString("ConnectionStyleOrg", connectionStyleOrg.ToString());
            if (connectionStyleDst != 0) writer.WriteElementString("ConnectionStyleDst", connectionStyleDst.ToString());
            if (jump != Jump.None) writer.WriteElementString("Jump", jump.ToString());
            if (backMode != BackMode.Transparent) writer.WriteElementString("BackMode", backMode.ToString());
            // Written with ToString, which uses the current culture, while ReadXml parses it with
            // ReadElementContentAsInt, which is culture-invariant.
            if (drawWidth != 1) writer.WriteElementString("DrawWidth", drawWidth.ToString());
            if (dashStyle != 0) writer.WriteElementString("DashStyle", dashStyle.ToString());
            if (startCap != 0) writer.WriteElementString("StartCap", startCap.ToString());
            if (endCap != 0) writer.WriteElementString("EndCap", endCap.ToString());

            // Shadow and Line write their own enclosing element, whereas the arrows get their
            // wrapper written here; ReadXml depends on this by passing the reader straight to each
            // on its element name.
            if (ShouldSerializeShadow()) shadow.WriteXml(writer);
            if (ShouldSerializeLine()) line.WriteXml(writer);

            if (ShouldSerializeArrowDst()) {
                writer.WriteStartElement("ArrowDst");
                arrowDst.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (ShouldSerializeArrowOrg()) {
                writer.WriteStartElement("ArrowOrg");
                arrowOrg.WriteXml(writer);
                writer.WriteEndElement();
            }
            if (ShouldSerializeArrowMid()) {
                writer.WriteStartElement("ArrowMid");
                arrowMid.WriteXml(writer);
                writer.WriteEndElement();
            }

            // Flags are written only when they differ from their defaults, as the literal "True"
            // or "False", which ReadXml compares exactly.
            if (hidden) writer.WriteElementString("Hidden", "True");
            if (!logical) writer.WriteElementString("Logical", "False");
            if (!selectable) writer.WriteElementString("Selectable", "False");
            if (ownerDraw) writer.WriteElementString("OwnerDraw", "True");
            if (orientedText) writer.WriteElementString("OrientedText", "True");
            if (rigid) writer.WriteElementString("Rigid", "True");
            if (adjustOrg) writer.WriteElementString("AdjustOrg", "True");
            if (adjustDst) writer.WriteElementString("AdjustDst", "True");
            if (!stretchable) writer.WriteElementString("Stretchable", "False");

            if (!highlightChildren) writer.WriteElementString("HighlightChildren", "False");
            if (!removeChildren) writer.WriteElementString("RemoveChildren", "False");

            // Null and empty strings are both omitted, so an empty text reads back as null.
            if (text != null && text.Length > 0) writer.WriteElementString("Text", text);
            if (tooltip != null && tooltip.Length > 0) writer.WriteElementString("Tooltip", tooltip);
            if (url != null && url.Length > 0) writer.WriteElementString("Url", url);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Read XML representation of this instance.
        /// </summary>
        /// <remarks>
        /// This method was not intented to be called directly. It is required by <see cref="IXmlSerializable"/> interface,
        /// which is used for serialization of the document.
        /// </remarks>
        public void ReadXml(XmlReader reader) {
            // Consumes the DefaultLink start tag; the loop then runs while the reader sits on a
            // child element, and ends at the closing tag. An instance with every value at its
            // default is written as an empty element, which is read past, leaving the reader on
            // the next sibling.
            if (reader.IsEmptyElement) {
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            // The loop relies on every branch leaving the reader on the next sibling or on the end
            // tag. A whitespace or text node between elements also stops the loop early, so the
            // writer must not indent.
            while (reader.NodeType == XmlNodeType.Element) {
                switch (reader.Name) {
                    case "Font":
                        // After XMLToFont the extra Read moves past the font element, so XMLToFont
                        // must leave the reader on its last node.
                        font = AddFlow.XMLToFont(reader);
                        reader.Read();
                        break;
                    case "DrawColor":
                        reader.ReadStartElement();
                        // Colours are stored as signed ARGB integers, so opaque colours are
                        // negative, such as -16777216 for opaque black.
                        drawColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                        reader.ReadEndElement();
                        break;
                    case "TextColor":
                        reader.ReadStartElement();
                        textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
                        reader.ReadEndElement();
                        break;
                    case "Shadow":
                        shadow.ReadXml(reader);
                        break;
                    case "Line":
                        line.ReadXml(reader);
                        break;
                    case "ArrowDst":
                        arrowDst.ReadXml(reader);
                        break;
                    case "ArrowOrg":
                        arrowOrg.ReadXml(reader);
                        break;
                    case "ArrowMid":
                        arrowMid.ReadXml(reader);
                        break;
                    case "StartCap":
                        reader.ReadStartElement();
                        // Enum names are parsed case-sensitively; an unknown name throws
                        // ArgumentException and stops loading.
                        startCap = (LineCap)Enum.Parse(typeof(LineCap), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "EndCap":
                        reader.ReadStartElement();
                        endCap = (LineCap)Enum.Parse(typeof(LineCap), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "ConnectionStyleOrg":
                        reader.ReadStartElement();
                        connectionStyleOrg = (ConnectionStyle)Enum.Parse(typeof(ConnectionStyle), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "ConnectionStyleDst":
                        reader.ReadStartElement();
                        connectionStyleDst = (ConnectionStyle)Enum.Parse(typeof(ConnectionStyle), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "Jump":
                        reader.ReadStartElement();
                        jump = (Jump)Enum.Parse(typeof(Jump), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "BackMode":
                        reader.ReadStartElement();
                        backMode = (BackMode)Enum.Parse(typeof(BackMode), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "DashStyle":
                        reader.ReadStartElement();
                        dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadString(), false);
                        reader.ReadEndElement();
                        break;
                    case "DrawWidth":
                        drawWidth = reader.ReadElementContentAsInt();
                        break;
                    case "Selectable":
                        reader.ReadStartElement();
                        // Anything other than the exact string "True" reads as false, including
                        // "true" or "1".
                        selectable = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "OwnerDraw":
                        reader.ReadStartElement();
                        ownerDraw = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "Logical":
                        reader.ReadStartElement();
                        logical = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "Hidden":
                        reader.ReadStartElement();
                        hidden = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "OrientedText":
                        reader.ReadStartElement();
                        orientedText = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "Rigid":
                        reader.ReadStartElement();
                        rigid = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "AdjustOrg":
                        reader.ReadStartElement();
                        adjustOrg = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "AdjustDst":
                        reader.ReadStartElement();
                        adjustDst = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "Stretchable":
                        reader.ReadStartElement();
                        stretchable = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "HighlightChildren":
                        reader.ReadStartElement();
                        highlightChildren = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "RemoveChildren":
                        reader.ReadStartElement();
                        removeChildren = reader.ReadString() == "True";
                        reader.ReadEndElement();
                        break;
                    case "Text":
                        text = reader.ReadElementContentAsString();
                        break;
                    case "Tooltip":
                        tooltip = reader.ReadElementContentAsString();
                        break;
                    case "Url":
                        url = reader.ReadElementContentAsString();
                        break;
                    // Unknown elements are skipped whole, so files written with extra elements
                    // still load.
                    default: // unknown tag - needed for future versions
                        reader.ReadOuterXml();
                        break;
                }
            }
            // Fields whose elements are absent keep their current values, so reading into an
            // instance that is not at its defaults mixes old and loaded settings.
            reader.ReadEndElement();
        }

        // ==================== PRIVATE EVENTS ====================

        internal delegate void ChangeEventHandler(object sender, EventArgs e);
        internal event ChangeEventHandler Change;

        internal void OnChange(EventArgs e) {
            // Raised by Reset and by every setter that changes a value; setters return early when
            // the value is unchanged, so repeated assignments do not notify.
            Change?.Invoke(this, e);
        }


        // ==================== DEFLINK PROPERTIES ====================

        /// <summary>
        /// Returns/sets a flag indicating whether, by default, the children are highlighted when an item is selected
        /// </summary>
        [
        Category("Behavior"),
        Description("Returns/sets a flag indicating whether, by default, the children are highlighted when an item is selected"),
        DefaultValue(true)
        ]
        public bool HighlightChildren {
            get { return highlightChildren; }
            set {
                if (highlightChildren == value)
                    return;
                highlightChildren = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets a flag indicating whether, by default, the children are highlighted when a link is selected
        /// </summary>
        [
        Category("Behavior"),
        Description("Returns/sets a flag indicating whether, by default, the children are highlighted when a link is selected"),
        DefaultValue(true)
        ]
        public bool RemoveChildren {
            get { return removeChildren; }
            set {
                if (removeChildren == value)
                    return;
                removeChildren = value;
                OnChange(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Returns/sets a value that determines that determines where, by default, the origin point of a link can be placed relatively to the origin node.
        /// </summary>
        [
        Description("Returns/sets a value that determines that determines where, by default, the origin point of a link can be placed relatively to the origin node."),

        DefaultValue(ConnectionStyle.EveryWhere),
        NotifyParentProperty(true)
        ]
        public ConnectionStyle ConnectionStyleOrg {
            get { return connectionStyleOrg; }
            set {
                if (connectionStyleOrg == value)
                    return;
                connectionStyleOrg = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets a value that determines that determines where, by default, the end point of a link can be placed relatively to the destination node.
        /// </summary>
        [
        Description("Returns/sets a value that determines that determines where, by default, the end point of a link can be placed relatively to the destination node."),

        DefaultValue(ConnectionStyle.EveryWhere),
        NotifyParentProperty(true)
        ]
        public ConnectionStyle ConnectionStyleDst {
            get { return connectionStyleDst; }
            set {
                if (connectionStyleDst == value)
                    return;
                connectionStyleDst = value;
                OnChange(EventArgs.Empty);
            }
        }

        // ==================== DEFLINK PROPERTIES - VERSION MODE ====================

        /// <summary>
        /// Returns/sets the default font used for links.
        /// </summary>
        [
        Description("Returns/sets the default font used for links."),
        NotifyParentProperty(true)
        ]
        public Font Font {
            get { return font; }
            set {
                // Compared by reference, so assigning an equal but distinct Font still raises
                // Change.
                if (font == value)
                    return;
                font = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="Font"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetFont() {
            // Unlike the other Reset methods, this raises no Change notice.
            font = Control.DefaultFont;
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="Font"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeFont() {
            // Font.Equals compares the font's properties, not references, so an equal copy of the
            // default font is not serialized.
            return !font.Equals(Control.DefaultFont);
        }

        /// <summary>
        /// Returns/sets the default drawing color for links.
        /// </summary>
        [
        Description("Returns/sets the default drawing color for links."),

        NotifyParentProperty(true)
        ]
        public Color DrawColor {
            get { return drawColor; }
            set {
                if (drawColor == value)
                    return;
                drawColor = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="DrawColor"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetDrawColor() {
            drawColor = SystemColors.WindowText;
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="DrawColor"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeDrawColor() {
            // Color.Equals also compares the name and known-colour state, so a plain ARGB colour
            // equal in value to WindowText still counts as modified.
            return !drawColor.Equals(SystemColors.WindowText);
        }

        /// <summary>
        /// Returns/sets the default text color for links.
        /// </summary>
        [
        Description("Returns/sets the default text color for links."),
        NotifyParentProperty(true)
        ]
        public Color TextColor {
            get { return textColor; }
            set {
                if (textColor == value)
                    return;
                textColor = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="TextColor"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetTextColor() {
            textColor = SystemColors.WindowText;
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="TextColor"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeTextColor() {
            return !textColor.Equals(SystemColors.WindowText);
        }

        /// <summary>
        /// Returns/sets the default link shadow.
        /// </summary>
        [
        Description("Returns/sets the default link shadow."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
        ]
        public Shadow Shadow {
            get { return shadow; }
            set {
                // Compared by reference; changing properties of the current Shadow object raises
                // no Change from this class.
                if (shadow == value)
                    return;
                shadow = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="Shadow"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetShadow() {
            // Resets the existing object in place, so anyone holding a reference to the shadow
            // sees the change.
            shadow.Reset();
            OnChange(EventArgs.Empty);
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="Shadow"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeShadow() {
            return !shadow.IsDefault();
        }

        /// <summary>
        /// Returns/sets the default link line.
        /// </summary>
        [
        Description("Returns/sets the default link line."),

        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        NotifyParentProperty(true)
        ]
        public Line Line {
            get { return line; }
            set {
                if (line == value)
                    return;
                line = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="Line"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetLine() {
            line.Reset();
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="Line"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeLine() {
            return !line.IsDefault();
        }

        /// <summary>
        /// Returns/sets a value that determines whether jumps are, by default, displayed at the intersection of links.
        /// </summary>
        [
        Description("Returns/sets a value that determines whether jumps are, by default, displayed at the intersection of links."),

        DefaultValue(Jump.None),
        NotifyParentProperty(true)
        ]
        public Jump Jump {
            get { return jump; }
            set {
                if (jump == value)
                    return;
                jump = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default cap used at the start of links.
        /// </summary>
        [
        Description("Returns/sets the default cap used at the start of links."),

        DefaultValue(LineCap.Flat),
        NotifyParentProperty(true)
        ]
        public LineCap StartCap {
            get { return startCap; }
            set {
                if (startCap == value)
                    return;
                startCap = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default cap used at the end of links.
        /// </summary>
        [
        Description("Returns/sets the default cap used at the end of links."),

        DefaultValue(LineCap.Flat),
        NotifyParentProperty(true)
        ]
        public LineCap EndCap {
            get { return endCap; }
            set {
                if (endCap == value)
                    return;
                endCap = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default user-defined starting cap for links.
        /// </summary>
        [
        Description("Returns/sets the default user-defined starting cap for links."),

        Browsable(false),
        NotifyParentProperty(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        DefaultValue(null)
        ]
        public CustomLineCap CustomStartCap {
            get { return customStartCap; }
            set {
                if (customStartCap == value)
                    return;
                customStartCap = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default user-defined ending cap for links.
        /// </summary>
        [
        Description("Returns/sets the default user-defined ending cap for links."),

        Browsable(false),
        NotifyParentProperty(true),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        DefaultValue(null)
        ]
        public CustomLineCap CustomEndCap {
            get { return customEndCap; }
            set {
                if (customEndCap == value)
                    return;
                customEndCap = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default destination arrow for links.
        /// </summary>
        [
        Description("Returns/sets the default destination arrow for links."),

        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        NotifyParentProperty(true)
        ]
        public Arrow ArrowDst {
            get { return arrowDst; }
            set {
                if (arrowDst == value)
                    return;
                arrowDst = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="ArrowDst"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetArrowDst() {
            // Reset2 restores the destination default, which keeps ArrowStyle.Arrow, matching the
            // constructor and Reset.
            arrowDst.Reset2();
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="ArrowDst"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeArrowDst() {
            return !arrowDst.IsDefault2();
        }

        /// <summary>
        /// Returns/sets the default origin arrow for links.
        /// </summary>
        [
        Description("Returns/sets the default origin arrow for links."),

        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        NotifyParentProperty(true)
        ]
        public Arrow ArrowOrg {
            get { return arrowOrg; }
            set {
                if (arrowOrg == value)
                    return;
                arrowOrg = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="ArrowOrg"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetArrowOrg() {
            arrowOrg.Reset();
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="ArrowOrg"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeArrowOrg() {
            return !arrowOrg.IsDefault();
        }

        /// <summary>
        /// Returns/sets the default middle segment arrow shape for links.
        /// </summary>
        [
        Description("Returns/sets the default middle segment arrow shape for links."),

        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        NotifyParentProperty(true)
        ]
        public Arrow ArrowMid {
            get { return arrowMid; }
            set {
                if (arrowMid == value)
                    return;
                arrowMid = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets <see cref="ArrowMid"/> to its default value - determines whether it has been modified (compared to its default value)
        /// </summary>
        public void ResetArrowMid() {
            arrowMid.Reset();
            OnChange(EventArgs.Empty);
        }
        /// <summary>
        /// Returns a flag indicating whether <see cref="ArrowMid"/> has been modified (compared to its default value) - used by
        /// designers
        /// </summary>
        public bool ShouldSerializeArrowMid() {
            return !arrowMid.IsDefault();
        }

        /// <summary>
        /// Returns/sets the default width of the pen used to draw links.
        /// </summary>
        [
        Description("Returns/sets the default width of the pen used to draw links."),

        DefaultValue(1),
        NotifyParentProperty(true)
        ]
        public int DrawWidth {
            get { return drawWidth; }
            set {
                // Zero is accepted; only negative widths throw.
                if (value < 0)
                    throw new AddFlowException(Resources.DrawWidthCannotBeNegative);
                if (drawWidth == value)
                    return;
                drawWidth = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default style (solid, dot, ...) of the pen used to draw links.
        /// </summary>
        [
        Description("Returns/sets the default style (solid, dot, ...) of the pen used to draw links."),

        DefaultValue(DashStyle.Solid),
        NotifyParentProperty(true)
        ]
        public DashStyle DashStyle {
            get { return dashStyle; }
            set {
                // DashStyle.Custom is silently ignored, because no custom dash pattern is stored
                // here to go with it.
                if (dashStyle == value || value == DashStyle.Custom)
                    return;
                dashStyle = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the default background mode used for the text of links.
        /// </summary>
        [
        Description("Returns/sets the default background mode used for the text of links."),

        DefaultValue(BackMode.Transparent),
        NotifyParentProperty(true)
        ]
        public BackMode BackMode {
            get { return backMode; }
            set {
                if (backMode == value)
                    return;
                backMode = value;
                OnChange(EventArgs.Empty);
            }
        }

        // ==================== DEFLINK PROPERTIES - DESIGNER MODE ====================

        /// <summary>
        /// Determines whether, by default, links are hidden or not.
        /// </summary>
        [
        Description("Determines whether, by default, links are hidden or not."),

        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool Hidden {
            get { return hidden; }
            set {
                if (hidden == value)
                    return;
                hidden = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, links are selectable or not.
        /// </summary>
        [
        Description("Determines whether, by default, links are selectable or not."),

        DefaultValue(true),
        NotifyParentProperty(true)
        ]
        public bool Selectable {
            get { return selectable; }
            set {
                if (selectable == value)
                    return;
                selectable = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, links are logical or not.
        /// </summary>
        [
        Description("Determines whether, by default, links are logical or not."),

        DefaultValue(true),
        NotifyParentProperty(true)
        ]
        public bool Logical {
            get { return logical; }
            set {
                if (logical == value)
                    return;
                logical = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, links are ownerdraw or not.
        /// </summary>
        [
        Description("Determines whether, by default, links are ownerdraw or not."),

        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool OwnerDraw {
            get { return ownerDraw; }
            set {
                if (ownerDraw == value)
                    return;
                ownerDraw = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, the text of links is oriented or not.
        /// </summary>
        [
        Description("Determines whether, by default, the text of links is oriented or not."),

        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool OrientedText {
            get { return orientedText; }
            set {
                if (orientedText == value)
                    return;
                orientedText = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether links are by default rigid or not.
        /// </summary>
        [
        Description("Determines whether links are by default rigid or not."),

        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool Rigid {
            get { return rigid; }
            set {
                if (rigid == value)
                    return;
                rigid = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, you can adjust the destination point of links.
        /// </summary>
        [
        Description("Determines whether, by default, you can adjust the destination point of links."),
        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool AdjustDst {
            get { return adjustDst; }
            set {
                if (adjustDst == value)
                    return;
                adjustDst = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, you can adjust the origin point of links.
        /// </summary>
        [
        Description("Determines whether, by default, you can adjust the origin point of links."),
        DefaultValue(false),
        NotifyParentProperty(true)
        ]
        public bool AdjustOrg {
            get { return adjustOrg; }
            set {
                if (adjustOrg == value)
                    return;
                adjustOrg = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Determines whether, by default, you can stretch the links.
        /// </summary>
        [
        Description("Determines whether, by default, you can stretch the links."),
        DefaultValue(true),
        NotifyParentProperty(true)
        ]
        public bool Stretchable {
            get { return stretchable; }
            set {
                if (stretchable == value)
                    return;
                stretchable = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the text used by default for links.
        /// </summary>
        [
        Description("Returns/sets the text used by default for links."),
        DefaultValue(null),
        NotifyParentProperty(true)
        ]
        public string Text {
            get { return text; }
            set {
                if (text == value)
                    return;
                text = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the tooltip used by default for links.
        /// </summary>
        [
        Description("Returns/sets the tooltip used by default for links."),
        DefaultValue(null),
        NotifyParentProperty(true)
        ]
        public string Tooltip {
            get { return tooltip; }
            set {
                if (tooltip == value)
                    return;
                tooltip = value;
                OnChange(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns/sets the url used by default for links.
        /// </summary>
        [
        Description("Returns/sets the url used by default for links."),
        DefaultValue(null),
        NotifyParentProperty(true)
        ]
        public string Url {
            get { return url; }
            set {
                if (url == value)
                    return;
                url = value;
                OnChange(EventArgs.Empty);
            }
        }
    }
}
