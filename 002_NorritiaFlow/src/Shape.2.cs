/*
 * Describes an outline shape as a style from ShapeStyle, a quarter-turn orientation and, for the
 * Custom style, a caller-supplied GraphicsPath. GetPredefinedPath builds each predefined outline
 * in the unit square from (0,0) to (1,1), using the private Make...Path helpers or the vertex
 * lists from GetPolyPoint. GetPathOfShape normalizes a custom path into that square, rotates the
 * outline by the orientation and scales it into the caller's rectangle; HitTest tests a point
 * against that result. The public setters surround each change with the BeforeChange and
 * AfterChange events, while the constructors, Reset and ReadXml assign fields without raising
 * them. Text, XML and Equals use only style and orientation; of the copying methods, only Clone
 * also carries the custom path.
 */
namespace Norritia.Flow
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Schema;

								
/// <summary>
    /// Summary description for Shape.
    /// </summary>
    [TypeConverter(typeof(ShapeConverter))]
    public partial class Shape  : ICloneable, IXmlSerializable
    {
        // constantes
        private const float COS_45  = 0.707F;
        /// <summary>
        /// Both constants approximate the cosine and sine of 45 degrees. SummingJunction multiplies
        /// its half width and half height by them, putting each diagonal's ends about 0.5 * 0.707 =
        /// 0.3535 from the centre.
        /// </summary>
        private const float SIN_45 = 0.707F;

        public const ShapeStyle DEFAULT_SHAPE = ShapeStyle.Rectangle;

        // variables membres
        internal ShapeStyle     style;
        internal ShapeOrientation orientation;
        /// <summary>
        /// Read only when style is Custom: GetPathOfShape scales it into the unit square, and
        /// HitTest treats a null path as the whole rectangle. Clone copies it, but Equals, ToString
        /// and the XML methods ignore it.
        /// </summary>
        internal GraphicsPath  customGraphicsPath;

        /// <summary>
        /// Initialize a new instance of the <see cref="Shape"/> class.
        /// </summary>
        public Shape()
        {
            // set default properties
            style = ShapeStyle.Ellipse;
            // These are exactly the values IsDefault checks for and Reset restores.
            orientation = ShapeOrientation.so_0;
            customGraphicsPath = null;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="Shape"/> class with a style and an orientation.
        /// </summary>
        /// <param name="style"></param>
        /// <param name="orientation"></param>
        public Shape(ShapeStyle style, ShapeOrientation orientation)
        {
            // set default properties
            this.style = style;
            this.orientation = orientation;
            customGraphicsPath = null;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="Shape"/> class from a string.
        /// </summary>
        /// <param name="format"></param>
        public Shape(string format)
        {
            // decode string format
            string[] infos = format.Split(new Char[] { ';' });

            // Expects at least two ';'-separated parts, in the form ToString produces: "Ellipse;
            // so_0" splits into "Ellipse" and " so_0", which are trimmed before parsing. Fewer
            // parts throw IndexOutOfRangeException, extra parts are ignored, and a name that
            // matches no member (case-sensitive) makes Enum.Parse throw.
            style = (ShapeStyle) Enum.Parse(typeof(ShapeStyle), (infos[0].Trim()), false);
            orientation = (ShapeOrientation) Enum.Parse(typeof(ShapeOrientation), (infos[1].Trim()), false);

            // The text form carries no path, so a shape built from a string starts without one.
            customGraphicsPath = null;
        }


        // internal methods
        internal virtual void OnBeforeChange(EventArgs e)
        {
            // The null check skips raising when nobody has subscribed; invoking the empty event
            // field would throw NullReferenceException.
            if (BeforeChange != null) BeforeChange (this, e);
        }

        internal virtual void OnAfterChange(EventArgs e)
        {
            // Raised after the new value is stored, so these handlers see the updated state, while
            // BeforeChange handlers still see the old one.
            if(AfterChange != null)  AfterChange (this, e);
        }

		#region IXmlSerializable Members

        /// <summary>
        /// This method is reserved and should not be used.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // no need to return a schema object
            return null;
        }

        /// <summary>
        /// When Shape objects are serialized using XML, they use a custom format.
        /// You should not use this method explicitly.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // Writes only style and orientation as attributes of one Shape element, such as
            // Style="Ellipse" Orientation="so_0". A custom path is not written, so it does not
            // survive a write and read round trip.
            writer.WriteStartElement("Shape");

            writer.WriteAttributeString("Style", style.ToString());
            writer.WriteAttributeString("Orientation", orientation.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// When Shape objects are deserialized using XML, they use a custom format.
        /// You should not use this method explicitly.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Reads from the element the reader is currently on. A missing Style attribute falls
            // back to one named Type.
            string attribute = reader.GetAttribute("Style"); // move to attribute "Style"
            if (attribute == null)
                attribute = reader.GetAttribute("Type"); // move to attribute "Type"

            // If neither attribute exists, the value is null and Enum.Parse throws
            // ArgumentNullException. Names match case-sensitively.
            style = (ShapeStyle) Enum.Parse(typeof(ShapeStyle), attribute, false);

            attribute = reader.GetAttribute("Orientation"); // move to attribute "Orientation"
            // Fields are assigned directly, so deserializing raises no change events and leaves
            // customGraphicsPath as it was.
            orientation = (ShapeOrientation) Enum.Parse(typeof(ShapeOrientation), attribute, false);
            // Moves the reader one node forward, past an empty Shape element like the one WriteXml
            // writes, so the surrounding serializer continues with the next node.
            reader.Read();  
        }
		#endregion

		#region ICloneable Members

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>
        /// A new Shape object that is a deep copy of this instance.
        /// </returns>
        public object Clone()
        {
            // create the top-level object
            Shape shape = new Shape(this.style, this.orientation);

            // try to duplicate the path
            if (customGraphicsPath != null)
            {
                // The path is cloned rather than shared, so disposing or editing the copy's path
                // leaves this shape's path untouched.
                shape.customGraphicsPath = (GraphicsPath) customGraphicsPath.Clone();
            }
            else
            {
                shape.customGraphicsPath = null;
            }

            // The copy starts with no BeforeChange or AfterChange subscribers, because those
            // belong to this instance.
            return shape;
        }

        #endregion
		
		#region Object methods

        /// <summary>
        /// Gets a string representing the current object.
        /// </summary>
        /// <returns>
        /// Returns the string representation of the current object (shape).
        /// The format of the string is: ShapeStyle; ShapeOrientation
        /// </returns>
        public override string ToString()
        {
            // Produces the "Style; Orientation" form that the string constructor parses back, e.g.
            // "Rectangle; so_90".
            StringBuilder  sb = new StringBuilder("");

            // format string
            sb.Append(style + "; " + orientation);

            return sb.ToString();
        }
		#endregion

		#region Public properties

        /// <summary>
        /// Shape structure
        /// </summary>
        [Description("Returns/sets the style of the Shape object."),
        DefaultValue(ShapeStyle.Ellipse), 
        NotifyParentProperty(true)]
        public ShapeStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                // Assigning the current value raises nothing. Otherwise BeforeChange fires while
                // the old style is still in place, and AfterChange fires once the new one is
                // stored.
                if (style != value)
                {
                    OnBeforeChange (EventArgs.Empty);
                    style = value;
                    OnAfterChange (EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Shadow orientation structure.
        /// </summary>
        [Description("Returns/sets the shadow orientation of the Shape object."),
        DefaultValue(ShapeOrientation.so_0),
        NotifyParentProperty(true)]
        public ShapeOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                // Same guard as Style: no events fire when the orientation is unchanged.
                if (orientation != value)
                {
                    OnBeforeChange (EventArgs.Empty);
                    orientation = value;
                    OnAfterChange (EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Structure defining the outline of a path.
        /// </summary>
        [Description("Returns/sets the path information which defines how the outline of the shape is drawn."),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        NotifyParentProperty(true),
        DefaultValue((string)null)]
        public GraphicsPath GraphicsPath
        {
            get
            {
                // For Custom this returns the stored instance itself, possibly null, so editing it
                // changes this shape. Any other style gets a new unrotated unit-square path from
                // GetPredefinedPath on every call, and the caller has to dispose it.
                if (style == ShapeStyle.Custom)
                    return customGraphicsPath;
                else
                    return GetPredefinedPath(style);
            }
            set
            {
                // Unlike the other setters, this raises both events even when the same path is
                // assigned. It leaves style alone, so the path only takes effect once style is
                // Custom.
                OnBeforeChange (EventArgs.Empty);
                customGraphicsPath = value;
                OnAfterChange (EventArgs.Empty);
            }
        }
	#endregion

		#region Internal methods

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object</param>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        internal bool Equals(object obj)
        {
            // Compares style and orientation only: two Custom shapes with different paths count as
            // equal, and a null or non-Shape argument gives false.
            if (obj is Shape)
            {
                Shape  p = obj as Shape;

                if (this.style == p.style && this.orientation == p.orientation)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reset style to default values.
        /// </summary>
        internal void Reset()
        {
            // set properties to default values
            style = ShapeStyle.Ellipse;
            // Fields are set directly, so Reset raises no change events.
            orientation = ShapeOrientation.so_0;
            customGraphicsPath = null;
        }

        /// <summary>
        /// Check if this is a default shape
        /// </summary>
        /// <returns>true of the shape is default; false otherwise</returns>
        internal bool IsDefault()
        {
            // True only for the state that Reset and the parameterless constructor leave. A Custom
            // style or any stored path makes it false, even when the style is Ellipse.
            return this.style == ShapeStyle.Ellipse &&
                    this.orientation ==ShapeOrientation.so_0 &&
                    this.customGraphicsPath == null;
        }

        /// <summary>
        /// Gets the GraphicsPath info that correspond to a predefined Shape structure.
        /// </summary>
        /// <param name="rc">Shape bounding rectangle.</param>
        /// <returns>Returns the GraphicsPath info that correspond to a predefined Shape structure.</returns>
        internal GraphicsPath GetPathOfShape(RectangleF rc)
        {
            // Builds a new path in three stages: an outline in the unit square, a rotation inside
            // that square by the orientation, then scaling and moving onto rc. The caller owns the
            // returned path; HitTest, for one, disposes it after use.
            GraphicsPath path = null;
            Matrix mx = new Matrix();

            if (style == ShapeStyle.Custom)
            {
                // use either custom path, or a rectangle
                if (customGraphicsPath != null)
                {
                    path = (GraphicsPath) customGraphicsPath.Clone();
                    RectangleF rect = path.GetBounds();
                    // Scales the path so its right and bottom edges land on 1 while the origin
                    // stays put. For example, bounds from (10,20) to (50,100) give factors 1/50
                    // and 1/100, mapping the path to (0.2,0.2)-(1,1). Only the clone is
                    // transformed, so the stored path keeps its coordinates.
                    mx.Scale(1/rect.Right, 1/rect.Bottom);
                    path.Transform(mx);
                    // The same matrix is reused for the rotation below, so it has to be cleared
                    // first.
                    mx.Reset();
                }
                else
                {
                    path = new GraphicsPath();
                    // A Custom style without a path is drawn as the whole unit square.
                    path.AddRectangle(new RectangleF(0, 0, 1, 1));
                }
            }
            else
            {
                // use a predefined shape
                path = GetPredefinedPath(style);
            }

            // apply orientation if we have a path
            if (path != null)
            {
                // compute orientation
                RectangleF rect;

								
// These styles are drawn with Bezier curves or with vertices that need not reach the square's
// edges. Their bounds are measured on a flattened copy, where curves become line segments within
// 0.05 units, so the rectangle is computed from points on the drawn outline.
switch (style)
                {
                    case ShapeStyle.Document:
                    case ShapeStyle.Hexagon:
                    case ShapeStyle.MultiDocument:
                    case ShapeStyle.OrGate:
                    case ShapeStyle.Pentagon:
                    case ShapeStyle.Preparation:
                    case ShapeStyle.PunchedTape:
                    {
                        GraphicsPath   pathTmp = (GraphicsPath) path.Clone();
                        Matrix mxTmp = new Matrix();
                        pathTmp.Flatten(mxTmp, 0.05f);
                        rect = pathTmp.GetBounds();
                        // The temporary matrix and path are disposed at once; only the rectangle
                        // is kept.
                        mxTmp.Dispose();
                        pathTmp.Dispose();
                        break;
                    }
                    default:
                    {
                        rect = path.GetBounds();
                        break;
                    }
                }

                // The rectangle is stretched back to the origin, so the rotation pivot sits at
                // half of Right and Bottom. A full unit-square outline pivots on (0.5,0.5) and
                // stays inside the square; hexagon bounds (0,0.067)-(1,0.933) become
                // (0,0,1,0.933).
                rect.Width = rect.Right;
                rect.Height = rect.Bottom;
                rect.X = rect.Y = 0;

                // Negative angles turn the outline counterclockwise on screen. With pivot
                // (0.5,0.5), -90 moves the right-middle point (1,0.5) to the top-middle (0.5,0).
                // so_0 leaves the matrix as identity.
                switch (orientation)
                {
                    case ShapeOrientation.so_90:
                        mx.RotateAt(-90, AddFlow.CenterPoint(rect));
                        break;
                    case ShapeOrientation.so_180:
                        mx.RotateAt(-180, AddFlow.CenterPoint(rect));
                        break;
                    case ShapeOrientation.so_270:
                        mx.RotateAt(-270, AddFlow.CenterPoint(rect));
                        break;
                    case ShapeOrientation.so_0:
                        break;
                }

                path.Transform(mx);
                // The rotation is applied before the reset, so the placement below works on the
                // already turned unit outline.
                mx.Reset();
                mx.Translate(rc.Left, rc.Top);
                // Scale is prepended after Translate, so each point is scaled first and shifted
                // second. With rc (10,20,100,50), the unit corner (1,1) lands at (110,70).
                mx.Scale(rc.Width, rc.Height);
                path.Transform(mx);
            }
            // Only the local matrix is disposed here; the path goes back to the caller.
            mx.Dispose();

            return path;
        }

        /// <summary>
        /// Check if a specified point belongs to the Shape structure.
        /// </summary>
        /// <param name="pt">Point to check.</param>
        /// <param name="rc">Shape bounding rectangle.</param>
        /// <returns>Returns TRUE if the point belongs to the cell, FALSE otherwise.</returns>
        internal bool HitTest(PointF pt, RectangleF rc)
        {
            bool belong = false;

            // Points outside rc are rejected before any path is built.
            if(rc.Contains(pt))
            {
                // A Custom shape without a path counts as its whole rectangle, which is the same
                // area as the unit square GetPathOfShape would give it.
                if (style == ShapeStyle.Custom && customGraphicsPath == null)
                    belong = true;
                else
                {
                    // The outline is rebuilt for every test and disposed afterwards, because
                    // GetPathOfShape returns a new path each time.
                    GraphicsPath path;
                    // use predefined shape, or custom shape
                    path = GetPathOfShape(rc);

                    // now test with graphics path
                    if (path.IsVisible(pt))
                        belong = true;
                    path.Dispose();
                }
            }
            return belong;
        }

        /// <summary>
        /// Get a GraphicsPath corresponding to a predefined style.
        /// </summary>
        /// <param name="style">Style of shape.</param>
        /// <returns>GraphicsPath with chosen style.</returns>
        internal static GraphicsPath GetPredefinedPath(ShapeStyle style)
        {
            // Every outline is drawn in this unit square, and GetPathOfShape later scales it to a
            // real rectangle. Each call returns a new path.
            GraphicsPath path = new GraphicsPath();
            RectangleF  rc = new RectangleF (0, 0, 1, 1);

            switch (style)
            {
                case ShapeStyle.Ellipse:
                case ShapeStyle.Connector:
                case ShapeStyle.Or:
                case ShapeStyle.SummingJunction:
                {
                    // ellipse
                    path.AddEllipse(rc);

                    // Or adds a vertical and a horizontal line through the centre. StartFigure
                    // keeps the second line from being joined to the end of the first.
                    if (style == ShapeStyle.Or)
                    {
                        PointF  pt = AddFlow.CenterPoint(rc);
                        path.AddLine(pt.X, rc.Top, pt.X, rc.Bottom);
                        path.StartFigure();
                        path.AddLine(rc.Left, pt.Y, rc.Right, pt.Y);
                    }
                    else if (style == ShapeStyle.SummingJunction)
                    {
                        PointF pt = AddFlow.CenterPoint(rc);
                        // With the unit square, dx = dy = 0.5 * 0.707, so the diagonals run from
                        // about (0.146,0.146) to (0.854,0.854) and from (0.854,0.146) to
                        // (0.146,0.854), forming an X inside the circle.
                        float  dx = rc.Width / 2 * COS_45;
                        float  dy = rc.Height / 2 * SIN_45;

                        path.AddLine(pt.X - dx, pt.Y - dy, pt.X + dx, pt.Y + dy);
                        path.StartFigure();
                        path.AddLine(pt.X + dx, pt.Y - dy, pt.X - dx, pt.Y + dy);
                    }

                    break;
                }

                case ShapeStyle.Rectangle:
                case ShapeStyle.RectEdgeBump:
                case ShapeStyle.RectEdgeEtched:
                case ShapeStyle.RectEdgeRaised:
                case ShapeStyle.RectEdgeSunken:
                case ShapeStyle.Process:
                case ShapeStyle.PredefinedProcess:
                case ShapeStyle.InternalStorage:
                {
                    // rectangle
                    path.AddRectangle(rc);

                    // PredefinedProcess adds vertical bars at x = 1/8 and 7/8. InternalStorage
                    // instead adds one vertical bar at x = 1/8 and one horizontal bar at y = 1/8.
                    if (style == ShapeStyle.PredefinedProcess)
                    {
                        path.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Left + rc.Width / 8, rc.Bottom);
                        path.StartFigure();
                        path.AddLine(rc.Right - rc.Width / 8, rc.Top, rc.Right - rc.Width / 8, rc.Bottom);
                    }
                    else if (style == ShapeStyle.InternalStorage)
                    {
                        path.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Left + rc.Width / 8, rc.Bottom);
                        path.StartFigure();
                        path.AddLine(rc.Left, rc.Top + rc.Height / 8, rc.Right, rc.Top + rc.Height / 8);
                    }

                    break;
                }

                case ShapeStyle.MultiDocument:
                {
                    // a stack of paper
                    MakeMultiDocumentPath (path, rc);
                    break;
                }

                case ShapeStyle.Document:
                {
                    // a simple paper
                    MakeDocumentPath (path, rc);
                    break;
                }

                case ShapeStyle.PunchedTape:
                {
                    // some paper with holes
                    MakePunchedTapePath (path, rc);
                    break;
                }
                case ShapeStyle.Delay:
                {
                    // Straight bottom, left and top edges meet a right half-ellipse, which sweeps
                    // 180 degrees from the top (270) round to the bottom.
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        path.AddLine(rc.Left + rc.Width / 2, rc.Bottom, rc.Left, rc.Bottom);
                        path.AddLine(rc.Left, rc.Bottom, rc.Left, rc.Top);
                        path.AddLine(rc.Left, rc.Top, rc.Left + rc.Width / 2, rc.Top);
                        path.AddArc(rc.Left, rc.Top, rc.Width, rc.Height, 270, 180);
                    }
                    break;
                }

                case ShapeStyle.Termination:
                {
                    // two arcs
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // Uses the right half of an ellipse centred at x = 0.75 and the left half
                        // of one centred at x = 0.25. AddArc joins them with the bottom line, and
                        // CloseFigure adds the top line between x = 0.25 and 0.75.
                        path.AddArc(rc.Left + rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, -90, 180);
                        path.AddArc(rc.Left, rc.Top, rc.Width / 2, rc.Height, 90, 180);
                        path.CloseFigure();
                    }
                    break;
                }

                case ShapeStyle.MagneticDisk:
                {
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // The outline crosses itself, because the last arc redraws the lower half
                        // of the top ellipse as a rim. Under winding fill, an area is filled
                        // wherever the outline's winding count there is nonzero.
                        path.FillMode = FillMode.Winding;
                        // The right side runs from y = 1/8 to 3/4. Then come the lower half of a
                        // flat bottom ellipse (height 1/4), the left side back up, and the top
                        // half of the top ellipse; the final arc adds that ellipse's lower half as
                        // its front edge.
                        path.AddLine(rc.Right, rc.Top + rc.Height / 8, rc.Right, rc.Bottom - rc.Height / 4);
                        path.AddArc(rc.Left, rc.Bottom - rc.Height / 4, rc.Width, rc.Height / 4, 0, 180);
                        path.AddLine(rc.Left, rc.Bottom - rc.Height / 4, rc.Left, rc.Top + rc.Height / 8);
                        path.AddArc(rc.Left, rc.Top, rc.Width, rc.Height / 4, 180, 180);
                        path.AddArc(rc.Left, rc.Top, rc.Width, rc.Height / 4, 0, 180);
                    }
                    break;
                }

                case ShapeStyle.DirectAccessStorage:
                {
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // The same idea turned sideways: a top edge from x = 1/8 to 3/4, a right
                        // cap in the strip x 0.75..1, the bottom edge back, then the left cap's
                        // outer half followed by its inner half as the visible end face.
                        path.FillMode = FillMode.Winding;
                        path.AddLine(rc.Left + rc.Width / 8, rc.Top, rc.Right - rc.Width / 4, rc.Top);
                        path.AddArc(rc.Right - rc.Width / 4, rc.Top, rc.Width / 4, rc.Height, -90, 180);
                        path.AddLine(rc.Right- rc.Width / 4, rc.Bottom, rc.Left + rc.Width / 8, rc.Bottom);
                        path.AddArc(rc.Left, rc.Top, rc.Width / 4, rc.Height, 90, 180);
                        path.AddArc(rc.Left, rc.Top, rc.Width / 4, rc.Height, -90, 180);
                    }
                    break;
                }

                case ShapeStyle.Display:
                {
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // A bottom edge from x = 3/4 to 1/4, a point at the left middle, the top
                        // edge, and a right half-ellipse centred at x = 0.75 that ends back at the
                        // start point.
                        path.AddLine(rc.Right - rc.Width / 4, rc.Bottom, rc.Left + rc.Width / 4, rc.Bottom);
                        path.AddLine(rc.Left + rc.Width / 4, rc.Bottom, rc.Left, rc.Top + rc.Height / 2);
                        path.AddLine(rc.Left, rc.Top + rc.Height / 2, rc.Left + rc.Width / 4, rc.Top);
                        path.AddLine(rc.Left + rc.Width / 4, rc.Top, rc.Right - rc.Width / 4, rc.Top);
                        path.AddArc(rc.Right - rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, 270, 180);
                    }
                    break;
                }

                case ShapeStyle.StoredData:
                {
                    if (rc.Width > 0 && rc.Height > 0)
                    {
                        // Top and bottom edges run from the left side to x = 3/4 around a convex
                        // right cap. The last arc has a negative sweep, running from (0,1) through
                        // (0.25,0.5) to (0,0), so the left side bends inward.
                        path.AddLine(rc.Left, rc.Top, rc.Right - rc.Width / 4, rc.Top);
                        path.AddArc(rc.Right - rc.Width / 2, rc.Top, rc.Width / 2, rc.Height, 270, 180);
                        path.AddLine(rc.Right- rc.Width / 4, rc.Bottom, rc.Left, rc.Bottom);
                        path.AddArc(rc.Left - rc.Width / 4, rc.Top, rc.Width / 2, rc.Height, 90, -180);
                    }
                    break;
                }

                case ShapeStyle.OrGate:
                {
                    MakeOrGatePath (path, rc);
                    break;
                }

                case ShapeStyle.Sort:
                {
                    // Here GetPolyPoint returns a diamond whose pts[1] and pts[3] are the right
                    // and left vertices, (1,0.5) and (0,0.5), so the extra line splits it
                    // horizontally.
                    PointF[] pts = GetPolyPoint (style, rc);
                    path.AddLines(pts);
                    path.CloseFigure();
                    path.AddLine(pts[1], pts[3]);
                    break;
                }

                case ShapeStyle.RectRect:
                {
                    // Built on a 16 by 16 grid and scaled back by 1/16, so each corner loses a
                    // notch 1/16 of the side: the first points (15,16), (15,15), (16,15) become
                    // (0.9375,1), (0.9375,0.9375), (1,0.9375). Consecutive AddLine calls are
                    // joined, which supplies the straight edges between notches.
                    int linew = 1;
                    rc.Width  *= 16;
                    rc.Height *= 16;
                    path.AddLine(rc.Right - linew, rc.Bottom, rc.Right - linew, rc.Bottom - linew);
                    path.AddLine(rc.Right - linew, rc.Bottom - linew, rc.Right, rc.Bottom - linew);
                    path.AddLine(rc.Right, rc.Top + linew, rc.Right - linew, rc.Top + linew);
                    path.AddLine(rc.Right - linew, rc.Top + linew, rc.Right - linew, rc.Top);
                    path.AddLine(rc.Left + linew, rc.Top, rc.Left + linew, rc.Top + linew);
                    path.AddLine(rc.Left + linew, rc.Top + linew, rc.Left, rc.Top + linew);
                    path.AddLine(rc.Left, rc.Bottom - linew, rc.Left + linew, rc.Bottom - linew);
                    path.AddLine(rc.Left + linew, rc.Bottom - linew, rc.Left + linew, rc.Bottom);
                    path.CloseFigure();
                    Matrix mx = new Matrix();
                    if (rc.Width != 0 && rc.Height != 0)
                        mx.Scale(1 / rc.Width, 1 / rc.Height);
                    path.Transform (mx);
                    break;
                }

                case ShapeStyle.AlternateProcess:
                case ShapeStyle.RoundRect:
                {
                    // Uses the same 16-unit grid: a 2 by 2 corner ellipse gives corners with a
                    // radius of 1/16 of each side after scaling back.
                    rc.Width  *= 16;
                    rc.Height *= 16;
                    RoundedRectangle(path, rc, new SizeF(2, 2));
                    Matrix mx = new Matrix();
                    if (rc.Width != 0 && rc.Height != 0)
                        mx.Scale(1 / rc.Width, 1 / rc.Height);
                    path.Transform (mx);
                    break;
                }

                case ShapeStyle.Triangle:
                case ShapeStyle.Extract:
                {
                    // Triangle and Extract share a point-up isosceles triangle. TriangleRectangle
                    // below has its right angle at the bottom-left, and Merge points down.
                    path.AddLine(rc.Left, rc.Bottom, rc.Right, rc.Bottom);
                    path.AddLine(rc.Right, rc.Bottom, rc.Left + rc.Width/2, rc.Top);
                    path.CloseFigure();
                    break;
                }
                case ShapeStyle.TriangleRectangle:
                {
                    path.AddLine(rc.Left, rc.Top, rc.Left, rc.Bottom);
                    path.AddLine(rc.Left, rc.Bottom, rc.Right, rc.Bottom);
                    path.CloseFigure();
                    break;
                }
                case ShapeStyle.Merge:
                {
                    path.AddLine(rc.Left, rc.Top, rc.Right, rc.Top);
                    path.AddLine(rc.Right, rc.Top, rc.Left + rc.Width/2, rc.Bottom);
                    path.CloseFigure();
                    break;
                }

                case ShapeStyle.Transport:
                {
                    MakeTransportPath (path, rc);
                    break;
                }

                default:
                {
                    // The remaining polygon styles, such as Decision, Pentagon, Card or Data, come
                    // from GetPolyPoint's vertex lists, closed back to the first vertex.
                    PointF[] pts = GetPolyPoint (style, rc);
                    if (pts != null)
                    {
                        path.AddLines(pts);
                        path.CloseFigure();
                    }
                    else if (style != ShapeStyle.Rectangle)
                    {
                        // A style without a vertex list falls back to the unit rectangle. The
                        // recursion ends after one step because Rectangle has its own case above.
                        return GetPredefinedPath(ShapeStyle.Rectangle);
                    }

                    break;
                }
            }

            return path;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The outer curve bulges right, with both control points at x = 4/3, beyond the square.
        /// The inner curve returns with controls at x = 8/15, leaving a concave back edge. Because
        /// these controls lie outside the outline, GetPathOfShape measures OrGate's bounds on a
        /// flattened copy.
        /// </summary>
        private static void MakeOrGatePath(GraphicsPath path, RectangleF rc)
        {
            PointF  pt1 = new PointF(rc.Left, rc.Top);
            PointF  pt2 = new PointF(rc.Left + rc.Width + rc.Width / 3, rc.Top);
            PointF  pt3 = new PointF(rc.Left + rc.Width + rc.Width / 3, rc.Top + rc.Height);
            PointF  pt4 = new PointF(rc.Left, rc.Top + rc.Height);
            PointF  pt5 = new PointF(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height - rc.Height / 6);
            PointF  pt6 = new PointF(rc.Left + 8 * rc.Width / 15, rc.Top + rc.Height / 6);

            path.AddBezier(pt1, pt2, pt3, pt4);
            path.AddBezier(pt4, pt5, pt6, pt1);
            path.CloseFigure();
        }

        /// <summary>
        /// The sides end 1/16 above the bottom. The bottom is one Bezier from right to left with
        /// controls (0.75,0.75) and (0.25,1.125), so it rises to about y = 0.88 on the right and
        /// sinks to about 0.99 on the left.
        /// </summary>
        private static void MakeDocumentPath(GraphicsPath path, RectangleF rc)
        {
            path.AddLine(rc.Left, rc.Bottom - rc.Height / 16, rc.Left, rc.Top);
            path.AddLine(rc.Left, rc.Top, rc.Right, rc.Top);
            path.AddLine(rc.Right, rc.Top, rc.Right, rc.Bottom - rc.Height / 16);

            PointF pt1 = new PointF(rc.Right,  rc.Bottom - rc.Height / 16);
            PointF pt2 = new PointF(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);
            PointF pt3 = new PointF(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);
            PointF pt4 = new PointF(rc.Left, rc.Bottom - rc.Height / 16);

            path.AddBezier(pt1, pt2, pt3, pt4);
            path.CloseFigure();
        }

        /// <summary>
        /// Draws a front sheet with two sheets behind it, each offset by 1/8. pts[0]..pts[11] trace
        /// a stepped polyline from the lower left, up past the back sheets' corners, along the top
        /// and down to (3/4,0.953). A Bezier through pts[12] and pts[13] then draws the wavy bottom
        /// to pts[14].
        /// </summary>
        private static void MakeMultiDocumentPath(GraphicsPath path, RectangleF rc)
        {
            PointF[] pts = new PointF[15];

            pts[0].X = rc.Left;
            pts[0].Y = rc.Bottom - rc.Height / 16;

            pts[1].X = rc.Left;
            pts[1].Y = rc.Top + rc.Height / 4;

            pts[2].X = rc.Left + rc.Width / 8;
            pts[2].Y = rc.Top + rc.Height / 4;

            pts[3].X = rc.Left + rc.Width / 8;
            pts[3].Y = rc.Top + rc.Height / 4 - rc.Height / 8;

            pts[4].X = rc.Left + rc.Width / 4;
            pts[4].Y = rc.Top + rc.Height / 4 - rc.Height / 8;

            pts[5].X = rc.Left + rc.Width / 4;
            pts[5].Y = rc.Top;

            pts[6].X = rc.Right;
            pts[6].Y = rc.Top;

            pts[7].X = rc.Right;
            pts[7].Y = rc.Bottom - rc.Height / 4;

            pts[8].X = rc.Right - rc.Width / 8;
            pts[8].Y = rc.Bottom - rc.Height / 4;

            pts[9].X = rc.Right - rc.Width / 8;
            pts[9].Y = rc.Bottom - rc.Height / 8;

            pts[10].X = rc.Right - rc.Width / 4;
            pts[10].Y = rc.Bottom - rc.Height / 8;

            pts[11].X = rc.Right - rc.Width / 4;
            pts[11].Y = rc.Bottom - 3 * rc.Height / 64;

            pts[12].X = rc.Right - rc.Width / 4 - 3 * rc.Width / 16;
            pts[12].Y = rc.Bottom - 3 * rc.Height / 32;

            pts[13].X = rc.Left + 3 * rc.Width / 16;
            pts[13].Y = rc.Bottom;

            pts[14].X = rc.Left;
            pts[14].Y = rc.Bottom - 3 * rc.Height / 64;

            // These shifts give the final controls (0.5625,0.8125) and (0.1875,1.09375), one above
            // the bottom and one below it, which makes the bottom wave.
            pts[12].Y -= 3 * rc.Height / 32;
            pts[13].Y += 3 * rc.Height / 32;

            PointF[] tmp = new PointF[12];
            // Only the first 12 points form the polyline; the other three are the curve's controls
            // and its end point.
            Array.Copy(pts, tmp, 12);

            path.AddLines(tmp);
            path.AddBezier(pts[11], pts[12], pts[13], pts[14]);

            // Separate figures draw the top and right edges of the front and middle sheets inside
            // the outer outline: (1/8,1/4) to (3/4,1/4) down to (3/4,7/8), and (1/4,1/8) to
            // (7/8,1/8) down to (7/8,3/4). Each StartFigure keeps a segment from joining the one
            // before it.
            path.StartFigure();
            path.AddLine(pts[2].X, pts[2].Y,
                         pts[10].X, pts[2].Y);

            path.StartFigure();
            path.AddLine(pts[10].X, pts[2].Y,
                         pts[10].X, pts[10].Y);

            path.StartFigure();
            path.AddLine(pts[4].X, pts[4].Y,
                         pts[8].X, pts[4].Y);

            path.StartFigure();
            path.AddLine(pts[8].X, pts[4].Y,
                         pts[8].X, pts[8].Y);
        }

        /// <summary>
        /// The left and right edges run between y = 1/16 and 15/16. The top and bottom are Beziers
        /// with one control above the edge and one below it, e.g. (1/4,1/4) and (3/4,-1/8) for the
        /// top, which gives the wavy tape ends.
        /// </summary>
        private static void MakePunchedTapePath(GraphicsPath path, RectangleF rc)
        {
            PointF pt1 = new PointF(rc.Left, rc.Top + rc.Height / 16);
            PointF pt2 = new PointF(rc.Left + rc.Width / 4, rc.Top + rc.Height / 4);
            PointF pt3 = new PointF(rc.Right - rc.Width / 4, rc.Top - rc.Height / 8);
            PointF pt4 = new PointF(rc.Right, rc.Top + rc.Height / 16);
            PointF pt5 = new PointF(rc.Right, rc.Bottom - rc.Height / 16);
            PointF pt6 = new PointF(rc.Right - rc.Width / 4, rc.Bottom - rc.Height / 4);
            PointF pt7 = new PointF(rc.Left + rc.Width / 4, rc.Bottom + rc.Height / 8);
            PointF pt8 = new PointF(rc.Left, rc.Bottom - rc.Height / 16);

            path.AddLine(rc.Left, rc.Bottom - rc.Height / 16, rc.Left, rc.Top + rc.Height / 16);
            path.AddBezier(pt1, pt2, pt3, pt4);
            path.AddLine(rc.Right, rc.Top + rc.Height / 16, rc.Right, rc.Bottom - rc.Height / 16);
            path.AddBezier(pt5, pt6, pt7, pt8);
        }

        /// <summary>
        /// The ten vertices of a double-headed arrow: the tips are at (0,0.5) and (1,0.5), and the
        /// shaft runs from x = 1/4 to 3/4 between y = 1/4 and 3/4.
        /// </summary>
        private static void MakeTransportPath(GraphicsPath path, RectangleF rc)
        {
            PointF[] pts = new PointF[10];

            pts[0].X = rc.Left;
            pts[0].Y = rc.Top + rc.Height / 2;

            pts[1].X = rc.Left + rc.Width / 4;
            pts[1].Y = rc.Top;

            pts[2].X = rc.Left + rc.Width / 4;
            pts[2].Y = rc.Top + rc.Height / 4;

            pts[3].X = rc.Right - rc.Width / 4;
            pts[3].Y = rc.Top + rc.Height / 4;

            pts[4].X = rc.Right - rc.Width / 4;
            pts[4].Y = rc.Top;

            pts[5].X = rc.Right;
            pts[5].Y = rc.Top + rc.Height / 2;

            pts[6].X = rc.Right - rc.Width / 4;
            pts[6].Y = rc.Bottom;

            pts[7].X = rc.Right - rc.Width / 4;
            pts[7].Y = rc.Bottom - rc.Height / 4;

            pts[8].X = rc.Left + rc.Width / 4;
            pts[8].Y = rc.Bottom - rc.Height / 4;

            pts[9].X = rc.Left + rc.Width / 4;
            pts[9].Y = rc.Bottom;

            path.AddLines(pts);
            path.CloseFigure();
        }

        /// <summary>
        /// Draws four corner arcs of the given ellipse size, clockwise from the top right. AddArc
        /// joins each arc to the previous one with a straight edge, and CloseFigure adds the last
        /// edge. A rectangle without positive width and height adds nothing.
        /// </summary>
        private static void RoundedRectangle(GraphicsPath path, RectangleF rc, SizeF size)
        {
            if (rc.Width > 0 && rc.Height > 0)
            {
                path.AddArc(rc.Right - size.Width, rc.Top, size.Width, size.Height, 270, 90);
                path.AddArc(rc.Right - size.Width, rc.Bottom - size.Height, size.Width, size.Height, 0, 90);
                path.AddArc(rc.Left, rc.Bottom - size.Height, size.Width, size.Height, 90, 90);
                path.AddArc(rc.Left, rc.Top, size.Width, size.Height, 180, 90);
                path.CloseFigure();
            }
        }

        /// <summary>
        /// Returns vertices in rc's coordinates for polygon styles, or null for any other style;
        /// GetPredefinedPath draws a rectangle for null.
        /// </summary>
        private static PointF[] GetPolyPoint(ShapeStyle style, RectangleF rc)
        {
            float       angle, rad, val, factor;
            PointF[]    pts;

            switch (style)
            {
                case ShapeStyle.Losange:
                case ShapeStyle.Decision:
                case ShapeStyle.Hexagon:
                case ShapeStyle.Octogon:
                case ShapeStyle.Pentagon:
                case ShapeStyle.Preparation:
                case ShapeStyle.Sort:
                {
                    switch (style)
                    {
                        case ShapeStyle.Decision:
                        case ShapeStyle.Losange:
                        case ShapeStyle.Sort:
                            pts = new PointF[4];
                            angle = 0;
                            break;
                        case ShapeStyle.Pentagon:
                            pts = new PointF[5];
                            angle = 90;
                            break;
                        case ShapeStyle.Hexagon:
                        case ShapeStyle.Preparation:
                            pts = new PointF[6];
                            angle = 90;
                            break;
                        case ShapeStyle.Octogon:
                            pts = new PointF[8];
                            angle = 0;
                            break;
                        default:
                            pts = null;
                            angle = 0;
                            break;
                    }

                    // factor converts degrees to radians with pi rounded to 3.1416. val is the
                    // integer step: 90, 72, 60 or 45 degrees for 4, 5, 6 or 8 vertices.
                    factor = 3.1416f / 180;
                    val = (float) (360/pts.Length);

                    for (int i=0; i<pts.Length; i++)
                    {
                        rad = angle * factor;
                        // X uses the sine and Y the cosine, so angle 0 is the bottom middle and
                        // larger angles move counterclockwise on screen. Decision gives (0.5,1),
                        // (1,0.5), (0.5,0), (0,0.5); starting at 90 puts the first Pentagon or
                        // Hexagon vertex at (1,0.5).
                        pts[i].X = rc.Left + rc.Width/2 + rc.Width/2 * (float)Math.Sin(rad);
                        pts[i].Y = rc.Top + rc.Height/2 + rc.Height/2 * (float)Math.Cos(rad);
                        angle += val;
                    }
                    break;
                }

                case ShapeStyle.ManualOperation:
                {
                    pts = new PointF[4];

                    // The left edge is full height and the right edge is inset by 1/5 at top and
                    // bottom, so the shape narrows to the right.
                    pts[0].X = rc.Left;
                    pts[0].Y = rc.Top;

                    pts[1].X = rc.Left+rc.Width;
                    pts[1].Y = rc.Top+rc.Height/5;

                    pts[2].X = rc.Left+rc.Width;
                    pts[2].Y = rc.Top+rc.Height-rc.Height/5;

                    pts[3].X = rc.Left;
                    pts[3].Y = rc.Top+rc.Height;

                    break;
                }
                case ShapeStyle.ManualInput:
                {
                    pts = new PointF[4];

                    // The top edge slopes from (0,0.2) up to (1,0); the other three sides are
                    // square.
                    pts[0].X = rc.Left;
                    pts[0].Y = rc.Top+rc.Height/5;

                    pts[1].X = rc.Left+rc.Width;
                    pts[1].Y = rc.Top;

                    pts[2].X = rc.Left+rc.Width;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left;
                    pts[3].Y = rc.Top+rc.Height;

                    break;
                }

                case ShapeStyle.Collate:
                {
                    pts = new PointF[5];

                    // The points are listed in crossing order, so the closed outline forms two
                    // triangles meeting at (0.5,0.5). The fifth point repeats the first.
                    pts[0].X = rc.Left;
                    pts[0].Y = rc.Top;

                    pts[1].X = rc.Left+rc.Width;
                    pts[1].Y = rc.Top;

                    pts[2].X = rc.Left;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left+rc.Width;
                    pts[3].Y = rc.Top+rc.Height;

                    pts[4].X = rc.Left;
                    pts[4].Y = rc.Top;

                    break;
                }
                case ShapeStyle.Data:
                {
                    pts = new PointF[4];

                    // A parallelogram slanted by a quarter of the width.
                    pts[0].X = rc.Left+rc.Width/4;
                    pts[0].Y = rc.Top;

                    pts[1].X = rc.Left+rc.Width;
                    pts[1].Y = rc.Top;

                    pts[2].X = rc.Left+rc.Width-rc.Width/4;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left;
                    pts[3].Y = rc.Top+rc.Height;

                    break;
                }
                case ShapeStyle.SequentialAccessStorage:
                {
                    pts = new PointF[24];

                    // Samples a circle every 15 degrees from -45 to 270 (i = 21 gives -45 + 315),
                    // using cosine for X and minus sine for Y. So -45 gives about (0.854,0.854)
                    // and 270 gives (0.5,1).
                    factor = 3.1416f / 180;
                    angle = -45;

                    for (int i=0; i<22; i++)
                    {
                        rad = angle * factor;
                        pts[i].X = rc.Left + rc.Width / 2 + rc.Width / 2 * (float)Math.Cos(rad);
                        pts[i].Y = rc.Top + rc.Height/2 - rc.Height/2 * (float)Math.Sin(rad);
                        angle += 15;
                    }

                    // Two extra points, (1,1) and (1,0.854), add a tail along the bottom and up
                    // the right side before the figure closes back to the first sample.
                    pts[22].X = rc.Left+rc.Width;
                    pts[22].Y = pts[21].Y;

                    pts[23].X = rc.Left+rc.Width;
                    pts[23].Y = pts[0].Y;

                    break;
                }
                case ShapeStyle.OffPageConnection:
                {
                    pts = new PointF[5];

                    // A rectangle on the left whose right half tapers to a point at (1,0.5).
                    pts[0].X = rc.Left+rc.Width;
                    pts[0].Y = rc.Top+rc.Height/2;

                    pts[1].X = rc.Left+rc.Width/2;
                    pts[1].Y = rc.Top+rc.Height;

                    pts[2].X = rc.Left;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left;
                    pts[3].Y = rc.Top;

                    pts[4].X = rc.Left+rc.Width/2;
                    pts[4].Y = rc.Top;

                    break;
                }
                case ShapeStyle.ProcessIso9000:
                {
                    pts = new PointF[6];

                    // A chevron pointing right, with its tip at (1,0.5) and a notch cut in to
                    // (0.25,0.5) on the left.
                    pts[0].X = rc.Left+rc.Width;
                    pts[0].Y = rc.Top+rc.Height/2;

                    pts[1].X = rc.Left+rc.Width-rc.Width/4;
                    pts[1].Y = rc.Top+rc.Height;

                    pts[2].X = rc.Left;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left+rc.Width/4;
                    pts[3].Y = rc.Top+rc.Height/2;

                    pts[4].X = rc.Left;
                    pts[4].Y = rc.Top;

                    pts[5].X = rc.Left+rc.Width-rc.Width/4;
                    pts[5].Y = rc.Top;

                    break;
                }

                case ShapeStyle.Card:
                {
                    pts = new PointF[5];

                    // A rectangle with its top-left corner cut off between (1/6,0) and (0,1/6).
                    pts[0].X = rc.Left+rc.Width/6;
                    pts[0].Y = rc.Top;

                    pts[1].X = rc.Left+rc.Width;
                    pts[1].Y = rc.Top;

                    pts[2].X = rc.Left+rc.Width;
                    pts[2].Y = rc.Top+rc.Height;

                    pts[3].X = rc.Left;
                    pts[3].Y = rc.Top+rc.Height;

                    pts[4].X = rc.Left;
                    pts[4].Y = rc.Top+rc.Height/6;

                    break;
                }
                default:
                {
                    pts = null;
                    break;
                }
            }

            return pts;
        }

		#endregion //Private methods
    }
}
