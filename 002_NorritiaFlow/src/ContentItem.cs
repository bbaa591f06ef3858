/*
 * ContentItem is an abstract base for diagram shapes that draws a filled, outlined shape with an
 * optional shadow, image and text. It also runs in-place text editing through its AddFlow and lays
 * out docked captions inside its bounds. Draw gets the parts to paint from the owner-draw handler
 * or uses all of them, and builds one path through GetTransformedPath. It then paints shadow, fill
 * and outline, and hands image and text to DrawContent, which places them with GetImageRectangle,
 * GetTextRectangle and GetTextStringFormat. BeginEdit, EndEdit and CancelEdit share the IsEditing
 * flag, the AddFlow.IsInPlaceEditing flag and the InPlaceEdit field. BeginEdit must run first for
 * the other two to do anything.
 */
using System;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Norritia.Flow
{
    /// <summary>
    /// Represents the base for shape items in diagrams (Node, Group and Floater)
    /// </summary>
    public abstract class ContentItem : Item, IMoveable, ISizeable
    {
        #region Members

        /// <summary>
        /// The active in-place editor. It is non-null only between BeginEdit and EndEdit or
        /// CancelEdit, which read its Text, dispose it and set it back to null.
        /// </summary>
        internal InPlaceEdit InPlaceEdit;
        /// <summary>
        /// The direction of the LinearGradientBrush that Draw uses when the fill color and the
        /// gradient color differ.
        /// </summary>
        private LinearGradientMode mGradientMode = LinearGradientMode.Horizontal;
        /// <summary>
        /// A custom outline. When it is set, GetTransformedPath scales a clone of it to the bounds
        /// instead of building the ShapeFamily rectangle or ellipse.
        /// </summary>
        private GraphicsPath mGraphicsPath = null;
        private Image mImage = null;
        /// <summary>
        /// Exposed through IsEditing. EndEdit and CancelEdit return at once while it is false.
        /// </summary>
        private bool mIsEditing = false;
        private RectangleF mStartBounds;
        private bool mXMoveable, mYMoveable, mXSizeable, mYSizeable;
        private bool mIsEditable;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentItem"/> class
        /// </summary>
        protected ContentItem()
            : base()
        {
            // Draw paints a gradient only when this color differs from FillColor, so a FillColor
            // equal to it gives a solid fill.
            fGradientColor = SystemColors.Window;
            fTextPosition = TextPosition.CenterMiddle;
            // Zero margins match what ShouldSerializeTextMargin and ShouldSerializeImageMargin
            // treat as the default while no AddFlow is attached.
            fTextMargin = new Padding(0, 0, 0, 0);
            fImagePosition = ImagePosition.CenterMiddle;
            fImageMargin = new Padding(0, 0, 0, 0);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the path of the ContentItem object
        /// </summary>
        /// <returns>Returns a GraphicsPath object</returns>
        public GraphicsPath GetPath()
        {
            // GetTransformedPath builds a new path on every call, so each returned path belongs to
            // the caller, who disposes it.
            return GetTransformedPath(Bounds);
        }

        /// <summary>
        /// Invokes editing of the ContentItem text
        /// </summary>
        public void BeginEdit()
        {
            // Only one in-place edit can run at a time across the AddFlow. A call made while any
            // item is being edited is ignored.
            if ((this.AddFlow == null) || (this.AddFlow.IsInPlaceEditing))
                return;

            // The before-edit handler can veto the edit. When it returns true, no flag is set and
            // no editor is created.
            bool cancel = this.AddFlow.OnBeforeEdit(this);

            if (cancel)
                return;

            // Both flags are set before the editor is created, so that EndEdit and CancelEdit
            // later get past their guards.
            this.AddFlow.IsInPlaceEditing = true;
            this.IsEditing = true;
            Refresh();
            this.InPlaceEdit = new InPlaceEdit(this);
        }

        /// <summary>
        /// Ends editing of the ContentItem text
        /// </summary>
        public void EndEdit()
        {
            // There is nothing to end unless BeginEdit got past its checks.
            if ((this.AddFlow == null) || (!IsEditing))
                return;

            // The flags are cleared before OnAfterEdit runs, so the AddFlow no longer counts as
            // editing while the handler executes.
            IsEditing = false;
            this.AddFlow.IsInPlaceEditing = false;
            if (InPlaceEdit != null)
            {
                // The typed text is read before the editor is disposed and the field is cleared.
                string s = InPlaceEdit.Text;
                InPlaceEdit.Dispose();
                InPlaceEdit = null;
                // The new Text comes from ev.Text, not from s. Nothing is applied when the handler
                // sets Cancel.
                AfterEditEventArgs ev = this.AddFlow.OnAfterEdit(s, this);
                if (!ev.Cancel.Cancel)
                {
                    if (Text != ev.Text)
                    {
                        // The task is submitted while Text still holds the old value. Only a real
                        // change submits a task, so an edit that leaves the text the same adds
                        // nothing.
                        this.AddFlow.TaskManager.SubmitTask(new EditTextTask(this));
                        Text = ev.Text;
                    }
                }
                // The item is refreshed whether the edit was applied or not.
                Refresh();
            }
        }

        /// <summary>
        /// Cancels editing of the ContentItem text
        /// </summary>
        public void CancelEdit()
        {
            if ((this.AddFlow == null) || (!IsEditing))
                return;

            // Unlike EndEdit, this only reports the typed text to OnInPlaceEditCanceled. It never
            // changes Text and submits no task.
            this.AddFlow.IsInPlaceEditing = false;
            IsEditing = false;
            if (InPlaceEdit != null)
            {
                string s = InPlaceEdit.Text;
                InPlaceEdit.Dispose();
                InPlaceEdit = null;
                this.AddFlow.OnInPlaceEditCanceled(s, this);
                Refresh();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The property is hidden from the property grid and is not written by the designer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Description("Returns/sets the path information which defines how the outline of the shape is drawn.")]
        public GraphicsPath GraphicsPath
        {
            get { return mGraphicsPath; }
            // Unlike GradientColor, setting the path does not call Refresh.
            set { mGraphicsPath = value; }
        }

        /// <summary>
        /// Returns/sets the Location of the ContentItem object
        /// </summary>
        [Category("Layout")]
        public abstract PointF Location { get; set; }

        [DefaultValue(null)]
        [Browsable(false)]
        [Category("Appearance"), Description("Returns/sets the image displayed in the node")]
        public Image Image
        {
            get { return mImage; }
            // Setting the image does not call Refresh. DrawContent draws the image only while it
            // is non-null and the Image flag is set.
            set { mImage = value; }
        }

        [Browsable(false)]
        [DefaultValue(false)]
        [Description("Returns/sets a value indicating whether the text of the ContentItem object is currently edited")]
        public bool IsEditing
        {
            get { return mIsEditing; }
            set { mIsEditing = value; }
        }
        /// <summary>
        /// A plain holder for mStartBounds. This class only stores the value.
        /// </summary>
        internal RectangleF StartBounds
        {
            get { return mStartBounds; }
            set { mStartBounds = value; }
        }

        /// <summary>
        /// Returns/sets the Size of the ContentItem object
        /// </summary>
        [Category("Layout")]
        public abstract SizeF Size { get; set; }

        Color fGradientColor;
        [Category("Appearance"), Description("Returns/sets the color used to draw a gradient with the FillColor")]
        public Color GradientColor
        {
            get { return fGradientColor; }
            set
            {
                // Refresh runs only on an actual change, so assigning the same color causes no
                // redraw.
                if (fGradientColor != value)
                {
                    fGradientColor = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Returns/sets the shape family style of the node object
        /// </summary>
        [Category("Appearance"), Description("Returns/sets the shape family style of the node object"), DefaultValue(ShapeFamily.Rectangle)]
        public abstract ShapeFamily ShapeFamily { get; set; }

        [Category("Appearance"), Description("Returns/sets the direction of the linear gradient when drawn in a node"), DefaultValue(LinearGradientMode.Horizontal)]
        public LinearGradientMode GradientMode
        {
            get { return mGradientMode; }
            set
            {
                if (mGradientMode != value)
                {
                    mGradientMode = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Read by GetTextStringFormat for alignment and by GetTextRectangle for vertical
        /// placement.
        /// </summary>
        TextPosition fTextPosition;
        [Category("Appearance"), Description("Returns/sets the position style of the text of the node"), DefaultValue(TextPosition.CenterMiddle)]
        public TextPosition TextPosition
        {
            get { return fTextPosition; }
            set
            {
                if (fTextPosition != value)
                {
                    fTextPosition = value;
                    Refresh();
                }
            }
        }

        Padding fTextMargin;
        [Category("Appearance"), Description("Returns/sets the size of the margins for the text of the node")]
        public Padding TextMargin
        {
            get { return fTextMargin; }
            set
            {
                if (fTextMargin != value)
                {
                    fTextMargin = value;
                    // Refresh is skipped while no AddFlow is attached, unlike TextPosition, which
                    // always calls it.
                    if (AddFlow != null)
                    {
                        Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// A designer serialization hook. The margin is written only when it differs from the
        /// current default, which is zero without an AddFlow and AddFlow.NodeModel.TextMargin once
        /// attached. For example, a margin of 2 on all sides is skipped when NodeModel also uses 2.
        /// </summary>
        public bool ShouldSerializeTextMargin()
        {
            if (AddFlow == null)
            {
                return (TextMargin != new Padding(0, 0, 0, 0));
            }
            else
            {
                return (TextMargin != AddFlow.NodeModel.TextMargin);
            }
        }

        ImagePosition fImagePosition;
        [Category("Appearance"), Description("Returns/sets the picture position in the node"), DefaultValue(ImagePosition.CenterMiddle)]
        public ImagePosition ImagePosition
        {
            get { return fImagePosition; }
            set
            {
                if (fImagePosition != value)
                {
                    fImagePosition = value;
                    if (AddFlow != null)
                    {
                        Refresh();
                    }
                }
            }
        }

        Padding fImageMargin;
        [Category("Appearance"), Description("Returns/sets the size of the margins for the image of the node")]
        public Padding ImageMargin
        {
            get { return fImageMargin; }
            set
            {
                if (fImageMargin != value)
                {
                    fImageMargin = value;
                    if (AddFlow != null)
                    {
                        Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Same rule as ShouldSerializeTextMargin, compared against AddFlow.NodeModel.ImageMargin
        /// while an AddFlow is attached.
        /// </summary>
        public bool ShouldSerializeImageMargin()
        {
            if (AddFlow == null)
            {
                return (ImageMargin != new Padding(0, 0, 0, 0));
            }
            else
            {
                return (ImageMargin != AddFlow.NodeModel.ImageMargin);
            }
        }

        [Category("Behavior"), Description("Determines whether the node can be horizontally moved or not"), DefaultValue(true)]
        public bool IsXMoveable
        {
            // The four movement and sizing flags are stored only; this class does not read them.
            get { return mXMoveable; }
            set { mXMoveable = value; }
        }

        [Category("Behavior"), Description("Determines whether the node can be vertically moved or not"), DefaultValue(true)]
        public bool IsYMoveable
        {
            get { return mYMoveable; }
            set { mYMoveable = value; }
        }

        [Category("Behavior"), Description("Determines whether the node can be horizontally resized or not"), DefaultValue(true)]
        public bool IsXSizeable
        {
            get { return mXSizeable; }
            set { mXSizeable = value; }
        }

        [Category("Behavior"), Description("Determines whether the node can be vertically resized or not"), DefaultValue(true)]
        public bool IsYSizeable
        {
            get { return mYSizeable; }
            set { mYSizeable = value; }
        }

        [Category("Behavior"), Description("Returns/sets a value indicating whether the text of the ContentItem object can be edited"), DefaultValue(true)]
        public bool IsEditable
        {
            get { return mIsEditable; }
            set { mIsEditable = value; }
        }
        #endregion

        #region Internal implementation

        /// <summary>
        /// Paints the parts selected by the flags in a fixed order: shadow first, then fill, then
        /// outline, then image and text on top.
        /// </summary>
        internal override void Draw(Graphics aGraphics)
        {
            // Owner-drawn items let the handler choose which parts this method still draws. All
            // other items get all five parts.
            ContentItemDrawFlags cdf = IsOwnerDraw ?
                AddFlow.OnDrawContentItem(aGraphics, this)
                : 
                ContentItemDrawFlags.Fill | ContentItemDrawFlags.Image | ContentItemDrawFlags.Shape | ContentItemDrawFlags.Shadow | ContentItemDrawFlags.Text;

            // None means the handler did all of the drawing.
            if (cdf == ContentItemDrawFlags.None)
                return;

            // The path is built once and reused for the shadow, the fill and the outline.
            GraphicsPath p = GetTransformedPath(Bounds);

            if ((cdf & ContentItemDrawFlags.Shadow) == ContentItemDrawFlags.Shadow)
            {
                if (ShadowStyle != ShadowStyle.None)
                {
                    // Without a fill, the shadow would show through the unfilled interior.
                    // Clipping out the shape's region keeps the shadow outside the outline. With a
                    // fill, the fill covers it anyway.
                    if ((cdf & ContentItemDrawFlags.Fill) != ContentItemDrawFlags.Fill)
                    {
                        // The graphics state is saved so that the exclude clip is undone before
                        // later drawing.
                        GraphicsState gs = aGraphics.Save();
                        Region r = new Region(p);
                        aGraphics.SetClip(r, CombineMode.Exclude);
                        DrawShadow(aGraphics, p, true, 0f, ShadowStyle, ShadowColor, ShadowSize);
                        aGraphics.Restore(gs);
                        r.Dispose();
                    }
                    else
                        DrawShadow(aGraphics, p, true, 0f, ShadowStyle, ShadowColor, ShadowSize);
                }
            }

            bool enabled = AddFlow.AreItemsEnabled(this);
            // Items that are not enabled get their colors with alpha 160, which makes them partly
            // transparent. Enabled items keep their colors exactly as set.
            int alpha = 160;
            // FromArgb replaces any alpha the color already had. For example, a fully transparent
            // FillColor becomes 160 when the item is disabled.
            Color c1 = (enabled ? FillColor : Color.FromArgb(alpha, FillColor));
            Color c2 = (enabled ? GradientColor : Color.FromArgb(alpha, GradientColor));
            Color c3 = (enabled ? DrawColor : Color.FromArgb(alpha, DrawColor));

            if ((cdf & ContentItemDrawFlags.Fill) == ContentItemDrawFlags.Fill)
            {
                if (p != null)
                {
                    // Equal colors use a solid brush. The default GradientColor with the same
                    // FillColor gives a plain fill.
                    if (c1 == c2)
                    {
                        Brush b = new SolidBrush(c1);
                        aGraphics.FillPath(b, p);
                        b.Dispose();
                    }
                    else
                    {
                        // LinearGradientBrush rejects a rectangle with zero width or height, so
                        // empty bounds skip the gradient fill altogether.
                        if (!Bounds.IsEmpty)
                        {
                            Brush b = new LinearGradientBrush((RectangleF)Bounds, c1, c2, GradientMode);
                            aGraphics.FillPath(b, p);
                            b.Dispose();
                        }
                    }
                }
            }

            // A zero Thickness falls back to the width that FlowHelper.GetLogicalPenWidth returns
            // for 1. The same rule is used again in DrawContent.
            float t = Thickness == 0 ? FlowHelper.GetLogicalPenWidth(aGraphics, 1) : Thickness;
            if ((cdf & ContentItemDrawFlags.Shape) == ContentItemDrawFlags.Shape)
            {
                if (p != null)
                {
                    Pen pp = new Pen(c3);
                    pp.Width = t;
                    pp.DashStyle = DashStyle;
                    aGraphics.DrawPath(pp, p);
                    pp.Dispose();
                }
            }

            DrawContent(aGraphics, cdf);
        }

        /// <summary>
        /// Draws the image and then the text inside the outline. Each is clipped to the bounds
        /// inset by half the pen width, so content does not paint over the border.
        /// </summary>
        internal void DrawContent(Graphics aGraphics, ContentItemDrawFlags aFlags)
        {
            // A null or empty text and a null image are skipped, as is any part whose flag is off.
            bool bDrawText = ((Text != null) && (Text.Length > 0) && ((aFlags & ContentItemDrawFlags.Text) == ContentItemDrawFlags.Text));
            bool bDrawImage = ((Image != null) && ((aFlags & ContentItemDrawFlags.Image) == ContentItemDrawFlags.Image));

            if (bDrawImage)
            {
                // The image area is the bounds inset by half the pen width, then reduced by
                // ImageMargin. For example, 100 wide with Thickness 2 and margins of 5 on the left
                // and right leaves 100 - 2 - 10 = 88.
                RectangleF r = Bounds;
                float t = Thickness == 0 ? FlowHelper.GetLogicalPenWidth(aGraphics, 1) : Thickness;
                r.Inflate(-t / 2, -t / 2);
                r.X += ImageMargin.Left;
                r.Y += ImageMargin.Top;
                r.Width -= (ImageMargin.Left + ImageMargin.Right);
                r.Height -= (ImageMargin.Top + ImageMargin.Bottom);
                RectangleF ri = GetImageRectangle(aGraphics, r, Image);
                // Margins larger than the area give a zero or negative size, and nothing is drawn.
                if (ri.Width > 0 && ri.Height > 0)
                {
                    GraphicsState gs = aGraphics.Save();
                    aGraphics.SetClip(r);
                    // With this flag set, the target rectangle is rounded to whole pixels.
                    // Otherwise the image is drawn at fractional coordinates.
                    if (AddFlow.UseTextRenderingHint)
                    {
                        aGraphics.DrawImage(Image, Rectangle.Round(ri));
                    }
                    else
                    {
                        aGraphics.DrawImage(Image, ri);
                    }
                    aGraphics.Restore(gs);
                }
            }

            if (bDrawText)
            {
                // The text uses the same inset rectangle but no ImageMargin. GetTextRectangle
                // applies TextMargin itself.
                RectangleF r = Bounds;
                float t = Thickness == 0 ? FlowHelper.GetLogicalPenWidth(aGraphics, 1) : Thickness;
                r.Inflate(-t / 2, -t / 2);
                GraphicsState gs = aGraphics.Save();
                aGraphics.SetClip(r);

                // Alignment is applied twice: GetTextRectangle narrows the box vertically, and the
                // StringFormat aligns the text within that box.
                RectangleF rr = GetTextRectangle(aGraphics, r, Text);
                StringFormat sf = GetTextStringFormat(TextPosition);
                
                Brush b = new SolidBrush(TextColor);
                aGraphics.DrawString(Text, Font, b, rr, sf);
                aGraphics.Restore(gs);
                b.Dispose();
                sf.Dispose();
            }
        }

        /// <summary>
        /// Applies TextMargin and measures the text wrapped to that width. Middle and Bottom
        /// positions then shrink the box to the measured height and move it. Top positions keep the
        /// full box. For example, with a top of 10, a bottom of 110 and h = 20, Middle gives Y = 50
        /// and Bottom gives Y = 90.
        /// </summary>
        internal RectangleF GetTextRectangle(Graphics aGraphics, RectangleF aPosition, string aText)
        {
            RectangleF r = aPosition;
            r.X += TextMargin.Left;
            r.Y += TextMargin.Top;
            r.Width -= (TextMargin.Left + TextMargin.Right);
            r.Height -= (TextMargin.Top + TextMargin.Bottom);
            
            StringFormat sf = GetTextStringFormat(TextPosition);
            SizeF s = aGraphics.MeasureString(aText, Font, r.Size, sf);

            float h = s.Height;

            switch (TextPosition)
            {
                case TextPosition.LeftMiddle:
                case TextPosition.RightMiddle:
                case TextPosition.CenterMiddle:
                    // Math.Max keeps the top of the text inside the area when the text is taller
                    // than the area, so overflow runs downward and is clipped.
                    r.Y = Math.Max((r.Top + r.Bottom - h) / 2, r.Top);
                    r.Height = h;
                    break;
                case TextPosition.LeftBottom:
                case TextPosition.RightBottom:
                case TextPosition.CenterBottom:
                    r.Y = Math.Max(r.Bottom - h, r.Top);
                    r.Height = h;
                    break;
            }
            return r;
        }
        
        /// <summary>
        /// Converts the image's pixel size with FlowHelper.GetSizeIn96DPI and clamps it to the
        /// area. It then offsets it from the area's top-left corner by position. For example, a
        /// 100x60 area and a 40x40 image at CenterMiddle gives X + 30 and Y + 10.
        /// </summary>
        internal RectangleF GetImageRectangle(Graphics aGraphics, RectangleF aPosition, Image aImage)
        {
            RectangleF r = aPosition;
            SizeF size;

            Size zs = aImage.Size;
            size = new SizeF(zs.Width, aImage.Size.Height);
            size = FlowHelper.GetSizeIn96DPI(aGraphics, size);
            
            // Clamping means an image larger than the area gets zero offsets and is drawn scaled
            // down to fit.
            r.Width = Math.Min(size.Width, r.Width);
            r.Height = Math.Min(size.Height, r.Height);

            // LeftTop and any unlisted value keep the area's top-left corner unchanged.
            switch (ImagePosition)
            {
                case ImagePosition.LeftMiddle:
                    r.Y += aPosition.Height / 2 - r.Height / 2;
                    break;
                case ImagePosition.LeftBottom:
                    r.Y += aPosition.Height - r.Height;
                    break;
                case ImagePosition.RightTop:
                    r.X += aPosition.Width - r.Width;
                    break;
                case ImagePosition.RightMiddle:
                    r.X += aPosition.Width - r.Width;
                    r.Y += aPosition.Height / 2 - r.Height / 2;
                    break;
                case ImagePosition.RightBottom:
                    r.X += aPosition.Width - r.Width;
                    r.Y += aPosition.Height - r.Height;
                    break;
                case ImagePosition.CenterTop:
                    r.X += aPosition.Width / 2 - r.Width / 2;
                    break;
                case ImagePosition.CenterMiddle:
                    r.X += aPosition.Width / 2 - r.Width / 2;
                    r.Y += aPosition.Height / 2 - r.Height / 2;
                    break;
                case ImagePosition.CenterBottom:
                    r.X += aPosition.Width / 2 - r.Width / 2;
                    r.Y += aPosition.Height - r.Height;
                    break;
            }

            return r;
        }

        /// <summary>
        /// Maps each position to a horizontal Alignment and a vertical LineAlignment, falling back
        /// to centered for any other value. The caller disposes the returned format.
        /// </summary>
        private StringFormat GetTextStringFormat(TextPosition aPosition)
        {
            StringFormat f = new StringFormat();
            switch(aPosition)
            {
                case TextPosition.LeftTop:
                    f.Alignment = StringAlignment.Near;
                    f.LineAlignment = StringAlignment.Near;
                    break;
                case TextPosition.LeftMiddle:
                    f.Alignment = StringAlignment.Near;
                    f.LineAlignment = StringAlignment.Center;
                    break;
                case TextPosition.LeftBottom:
                    f.Alignment = StringAlignment.Near;
                    f.LineAlignment = StringAlignment.Far;
                    break;
                case TextPosition.RightTop:
                    f.Alignment = StringAlignment.Far;
                    f.LineAlignment = StringAlignment.Near;
                    break;
                case TextPosition.RightMiddle:
                    f.Alignment = StringAlignment.Far;
                    f.LineAlignment = StringAlignment.Center;
                    break;
                case TextPosition.RightBottom:
                    f.Alignment = StringAlignment.Far;
                    f.LineAlignment = StringAlignment.Far;
                    break;
                case TextPosition.CenterTop:
                    f.Alignment = StringAlignment.Center;
                    f.LineAlignment = StringAlignment.Near;
                    break;
                case TextPosition.CenterMiddle:
                    f.Alignment = StringAlignment.Center;
                    f.LineAlignment = StringAlignment.Center;
                    break;
                case TextPosition.CenterBottom:
                    f.Alignment = StringAlignment.Center;
                    f.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    f.Alignment = StringAlignment.Center;
                    f.LineAlignment = StringAlignment.Center;
                    break;
            }
            return f;
        }

        /// <summary>
        /// Normalizes a shape to a unit square, then maps it onto aBounds. A custom path is cloned
        /// and scaled by 1 / Right and 1 / Bottom. For example, a path spanning (10,10) to (50,30)
        /// ends at (1,1) but starts at (0.2,0.33), leaving empty space toward the origin.
        /// </summary>
        internal GraphicsPath GetTransformedPath(RectangleF aBounds)
        {
            GraphicsPath p;
            Matrix m = new Matrix();

            if (this.GraphicsPath != null)
            {
                p = (GraphicsPath)GraphicsPath.Clone();
                RectangleF r = p.GetBounds();
                m.Scale(1 / r.Right, 1 / r.Bottom);
                p.Transform(m);
                // The matrix is reset so that the bounds mapping starts from identity instead of
                // compounding with the normalization.
                m.Reset();
            }
            else
            {
                p = new GraphicsPath();
                if (this.ShapeFamily == ShapeFamily.Ellipse)
                {
                    p.AddEllipse(new RectangleF(0, 0, 1, 1));
                }
                else
                {
                    p.AddRectangle(new RectangleF(0, 0, 1, 1));
                }
            }
            if (p != null)
            {
                RectangleF r2 = p.GetBounds();
                r2.Width = r2.Right;
                r2.Height = r2.Bottom;
                r2.X = r2.Y = 0;
                // Translate followed by a prepended Scale applies the scale first. A unit point
                // (1,1) therefore lands at (Left + Width, Top + Height).
                m.Translate(aBounds.Left, aBounds.Top);
                m.Scale(aBounds.Width, aBounds.Height);
                p.Transform(m);
            }
            return p;
        }

        /// <summary>
        /// Rejects points outside the rectangle first. A plain rectangle with no custom path
        /// accepts every remaining point. Other shapes are hit-tested on a temporary path that is
        /// disposed afterward.
        /// </summary>
        internal bool VisuallyContains(PointF aPoint, RectangleF aBounds)
        {
            bool b = false;
            if (aBounds.Contains(aPoint))
            {
                if ((this.ShapeFamily == ShapeFamily.Rectangle) && (this.GraphicsPath == null))
                {
                    b = true;
                }
                else
                {
                    GraphicsPath p = GetTransformedPath(aBounds);
                    if (p.IsVisible(aPoint))
                        b = true;
                    p.Dispose();
                }
            }
            return b;
        }

        internal bool VisuallyContains(PointF aPoint)
        {
            return VisuallyContains(aPoint, Bounds);
        }

        /// <summary>
        /// Grows the bounds by the shadow size toward the shadow's side. For example,
        /// (10,10,100,50) with a 5x5 LeftTop shadow becomes (5,5,105,55). RightBottom only grows
        /// the size.
        /// </summary>
        internal RectangleF GetVisualBounds()
        {
            RectangleF r = Bounds;
            if (this.ShadowStyle != ShadowStyle.None)
            {
                r.Width += ShadowSize.Width;
                r.Height += ShadowSize.Height;
                switch (ShadowStyle)
                {
                    case ShadowStyle.RightBottom:
                        break;
                    case ShadowStyle.RightTop:
                        r.Y -= ShadowSize.Height;
                        break;
                    case ShadowStyle.LeftTop:
                        r.X -= ShadowSize.Width;
                        r.Y -= ShadowSize.Height;
                        break;
                    case ShadowStyle.LeftBottom:
                        r.X -= ShadowSize.Width;
                        break;
                }
            }
            return r;
        }

        /// <summary>
        /// Lays out each docked caption inside the item's inner area in collection order. Each one
        /// takes a strip from the space left by the captions before it.
        /// </summary>
        internal void UpdateCaptions()
        {
            // SkipUndo is saved and forced on so that caption moves record no undo tasks, then
            // restored to the caller's value at the end.
            bool skipUndo = AddFlow.TaskManager.SkipUndo;
            AddFlow.TaskManager.SkipUndo = true;

            float l=0, r=0, t=0, b=0;

            float th;
            if (Thickness == 0)
            {
                if (AddFlow != null)
                {
                    Graphics g = AddFlow.CreateGraphics();
                    AddFlow.SetDrawingMode(g);
                    th = FlowHelper.GetLogicalPenWidth(g, 1);
                    g.Dispose();
                }
                else
                {
                    th = 0;
                }
            }
            else
            {
                th = Thickness;
            }

            // The inner area is Location and Size inset by half the pen width on every side.
            PointF cp = new PointF(Location.X + th / 2, Location.Y + th / 2);
            SizeF cs = new SizeF(Size.Width - th, Size.Height - th);
            float x;
            float y;

            // l, r, t and b hold the space used so far on each edge, so the order matters. With a
            // 100x80 area, a Top caption of height 20 gets 100x20 at (0,0). A Left caption of
            // width 30 after it gets 30x60 at (0,20), and a Fill caption then gets 70x60 at
            // (30,20).
            foreach (Caption caption in Captions)
            {
                // Captions with Dock None keep their own location and size.
                if (caption.Dock != DockStyle.None)
                {
                    SizeF csc = caption.Size;
                    x = csc.Width;
                    y = caption.Size.Height;
                    PointF pc = new PointF();
                    SizeF sc = new SizeF();

                    switch (caption.Dock)
                    {
                        case DockStyle.Top:
                            sc = new SizeF(cs.Width - l - r, y);
                            pc = new PointF(cp.X + l, cp.Y + t);
                            t += y;
                            break;
                        case DockStyle.Bottom:
                            sc = new SizeF(cs.Width - l - r, y);
                            pc = new PointF(cp.X + l, cp.Y + cs.Height - b - y);
                            b += y;
                            break;
                        case DockStyle.Left:
                            sc = new SizeF(x, cs.Height - t - b);
                            pc = new PointF(cp.X + l, cp.Y + t);
                            l += x;
                            break;
                        case DockStyle.Right:
                            sc = new SizeF(x, cs.Height - t - b);
                            pc = new PointF(cp.X + cs.Width - r - x, cp.Y + t);
                            r+=x;
                            break;
                        // Fill uses up no edge, so several Fill captions overlap. A docked caption
                        // after a Fill still takes from the space that was left before the Fill.
                        case DockStyle.Fill:
                            sc = new SizeF(cs.Width - l - r, cs.Height - t - b);
                            pc = new PointF(cp.X + l, cp.Y + t);
                            break;
                    }
                    caption.Location = pc;
                    // Sizes are clamped at zero when earlier captions have used more than the
                    // available space.
                    caption.Size = new SizeF(Math.Max(0, sc.Width), Math.Max(0, sc.Height));
                }
            }
            Refresh();
            AddFlow.TaskManager.SkipUndo = skipUndo;
        }
        #endregion
    }
}
