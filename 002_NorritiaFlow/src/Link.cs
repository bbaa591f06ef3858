/*
 * Defines a graph link whose shape is an array of points, aptf, running from the origin node's
 * side to the destination node's side. Most public setters follow one pattern: ignore an unchanged
 * value, store it directly while Existing is false, and otherwise submit an undo task, apply the
 * change through a Set...Int helper or direct assignment plus invalidation, and call
 * af.IncrementChangedFlag(1). Geometry is built by InitPoints or ChangeLineStyle, kept orthogonal
 * by FixHVLinkPoints and UpdateLinkPoints, snapped onto node outlines by CalcLinkTips, and cached
 * as bounds by CalcRect, which HitTest and the invalidation methods read. Draw turns aptf into a
 * GraphicsPath with caps, arrows, jumps over crossing links, rounded corners and text. XML
 * round-tripping, cloning and a nested point collection that forwards edits back to the link
 * complete the type.
 */
using System ;
using System.Diagnostics.CodeAnalysis ;
using System.Collections ;
using System.ComponentModel ;
using System.Drawing ;
using System.Drawing.Drawing2D ;
using System.Windows.Forms ;
using System.Xml ;
using System.Xml.Schema ;
using System.Xml.Serialization ;
using Norritia.Flow ;
using Norritia.Flow.Properties ;

namespace Norritia.Flow
{
	/// <summary>
	/// Defines a link between two <see cref="Node"/> objects. 
	/// A link can be directived or not, can have different style, color, cap at each end,
	/// can include a text, can have user-defined arrows, ...
	/// A link must always have an origin (a source) and a destination (a target),
	/// but these 2 nodes may be the same (a .h. self-connecting link).
	/// Instantiation is made using a new operator and setting Org and Dst members.
	/// For example, to create a link between node1 and node2 :
	/// <code>
	/// dim aLink as Norritia.Flow.Link = new Norritia.Flow.Link
	/// aLink.Org = node1
	/// aLink.Dst = node2
	/// addFlow1.Controls.Add(aLink)
	/// </code>
	/// Many properties can be changed anytime, even when the link is in the graph.
	/// In this case, the shape is updated.
	/// Reminder : links should not cross areas because passdown events cannot be enabled.
	/// </summary>
	public class Link : Item, ICloneable, IXmlSerializable
	{
		/// <summary>
		/// Size of the scratch array that UpdateDynaLink copies aptf into; aptf must hold at most
		/// 16 points when that method runs, or the CopyTo there throws.
		/// </summary>
		private const int NbPtDyn = 16;
		/// <summary>
		/// Length of the sample arrays that CalcRect and HitTest build for Bezier links: the
		/// samples taken at t = 0, 0.1, 0.2 and so on up to just below 1, followed by the exact end
		/// point aptf[3].
		/// </summary>
		private const int NbPtBezierHit = 11;
		/// <summary>
		/// Static, so it is shared by every link: HitTest writes the distance of its latest
		/// successful hit here and leaves it untouched on a miss.
		/// </summary>
		internal static float distance = 0f;
		internal Arrow arrowDst ;
		internal Arrow arrowOrg ;
		internal Arrow arrowMid ;
		internal Line line ;
		internal LineCap startCap ;
		internal LineCap endCap ;
		internal CustomLineCap customStartCap ;
		internal CustomLineCap customEndCap ;
		internal Jump jump ;
		internal ConnectionStyle connectionStyleOrg ;
		internal ConnectionStyle connectionStyleDst ;
		internal bool stretchable ;
		internal bool rigid ;
		internal bool adjustOrg ;
		internal bool adjustDst ;
		internal bool orientedText ;
		/// <summary>
		/// Serial numbers of the end nodes as read from or written to the "Org" and "Dst" XML
		/// attributes; Init and InitWithDefLink reset them to 0 and CloneProperties copies them.
		/// </summary>
		internal int orgIndexSerial , dstIndexSerial ;
		/// <summary>
		/// Set by CalcRect to the point or curve bounds plus the pen width and any text box,
		/// without the extra selection margin that goes into rc; Invalidate(true) hands it to
		/// af.UpdateRect2.
		/// </summary>
		internal RectangleF rcSeg ;
		internal LinkPointsCollection points ;	// points of the line
		/// <summary>
		/// ReadXmlProperties recreates this list on each call and appends one PointF per "Point"
		/// element, in document order.
		/// </summary>
		internal ArrayList aTemp ;	// temporary store of points
		/// <summary>
		/// The live geometry: index 0 is the origin end and the last index the destination end. It
		/// stays null until InitPoints, CloneProperties or another assignment fills it, and most
		/// drawing and geometry methods assume at least two entries.
		/// </summary>
		internal PointF[] aptf ;
		/// <summary>
		/// UpdateDynaLink reads the first and last segments of this array to decide stA and stB, so
		/// it must hold at least two points whenever that method runs.
		/// </summary>
		internal PointF[] aptf2 ;	// backup of points (for dynamic modification of the shape)

		internal Node org;	// link's origin
		internal Node dst;	// link's destination
					
		/// <summary>
		/// One sixth of the system icon width, in integer arithmetic: a 32-pixel icon gives 5.
		/// GetSizeOfJumps scales this value by the af.jumpSize setting.
		/// </summary>
		private static int jumpSizeScale = SystemInformation.IconSize.Width / 6 ;
		/// <summary>
		/// Same one-sixth base as jumpSizeScale, scaled by GetSizeOfRoundedCorners into 1, 2 or 4
		/// times this value.
		/// </summary>
		private static int roundSizeScale = SystemInformation.IconSize.Width / 6 ;

		//--------------------------------------------------------------------
		// public interface

		/// <summary>
		/// Returns/sets the reference of the origin node of the link
		/// </summary>
		[Category("Data")]
		[Description("Returns/sets the reference of the origin node of the link")]
		[Browsable(false)]
		public Node Org
		{
			get
			{
				return org ;
			}
			set
			{
				// Unlike the appearance setters, changing an end node on a link whose Existing is
				// false throws instead of storing the value. Assigning the current node returns
				// before any undo task is submitted.
				if (!Existing)
					throw new AddFlowException(Resources.ItemMustBeInGraphError) ;
				
				Node newOrg = (Node) value ;
				if (newOrg == org) return ;
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new SetLinkOrgTask(this)) ;
				SetOrgInt(newOrg) ;
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the reference of the destination node of the link
		/// </summary>
		[Category("Data")]
		[Description("Returns/sets the reference of the destination node of the link")]
		[Browsable(false)]
		public Node Dst
		{
			get
			{
				return dst ;
			}
			set
			{
				// Same rules as Org: throws while Existing is false, and assigning the current
				// destination returns without creating an undo entry.
				if ( !Existing )
					throw new AddFlowException(Resources.ItemMustBeInGraphError) ;
				
				Node newDst = (Node) value ;
				if (newDst == dst) return ;
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new SetLinkDstTask(this)) ;
				SetDstInt(newDst) ;
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the text associated with the link
		/// </summary>
		[Category("Data")]
		[Description("Returns/sets the text associated with the link")]
		public override string Text
		{
			get
			{
				return text;
			}
			set
			{
				// The equality test comes before the Existing test, so an unchanged value costs
				// nothing; a link whose Existing is false just stores the text, with no undo and
				// no repaint.
				if ( text == value )
					return ;
					
				if ( !Existing )
				{
					text = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkTextTask(this)) ;
				SetTextInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the font used to display the text associated to the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the font used to display the text associated to the link")]
		public sealed override Font Font 
		{
			get
			{
				return font ;
			}
			set
			{
				if ( font.Equals(value) )
					return ;
					
				if ( !Existing )
				{
					font = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new ItemFontTask(this)) ;
				SetFontInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the pen width used to draw the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the pen width used to draw the link")]
		public override int DrawWidth 
		{
			get
			{
				return drawWidth ;
			}
			set
			{
				// A negative width is rejected even on a link whose Existing is false. Zero is
				// accepted: Draw and CalcRect then use one device pixel converted to world units.
				if ( value < 0 )
					throw new AddFlowException(Resources.DrawWidthCannotBeNegative) ;
					
				if ( drawWidth == value )	return ;
			
				if ( !Existing )
				{
					drawWidth = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new ItemDrawWidthTask(this)) ;
				SetDrawWidthInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the DashStyle of the pen width used to draw the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the DashStyle of the pen width used to draw the link")]
		public override System.Drawing.Drawing2D.DashStyle DashStyle 
		{
			get
			{
				return dashStyle ;
			}
			set
			{
				// DashStyle.Custom is silently ignored, because nothing in this class supplies a
				// dash pattern for the pen.
				if ( dashStyle == value || value == DashStyle.Custom)
					return ;
			
				if ( !Existing )
				{
					dashStyle = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new ItemDashStyleTask(this)) ;
				SetDashStyleInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Returns/sets the Shadow object associated with the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the Shadow object associated with the link")]
		public override Shadow Shadow
		{
			get
			{
				return shadow;
			}
			set
			{
				if ( shadow.Equals(value) )
					return ;
				
				if ( !Existing )
				{
					shadow = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new ItemShadowTask(this)) ;
				SetShadowInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Returns/sets the cap used at the start of the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the cap used at the start of the link")]
		public LineCap StartCap
		{
			get
			{
				return startCap;
			}
			set
			{
				if ( startCap == value )
					return ;
				
				if ( !Existing )
				{
					startCap = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkStyleTask(this, Action.StartCap)) ;
				// Caps do not move any point, so the field is assigned directly and only a repaint
				// is requested, with no call to CalcRect.
				startCap = value ;
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns/sets the cap used at the end of the link
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the cap used at the end of the link")]
		public LineCap EndCap
		{
			get
			{
				return endCap;
			}
			set
			{
				if ( endCap == value )
					return ;
				
				if ( !Existing )
				{
					endCap = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkStyleTask(this, Action.EndCap)) ;
				endCap = value ;
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns/sets a user-defined starting cap for the link.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets a user-defined starting cap for the link.")]
		[Browsable(false)]
		public CustomLineCap CustomStartCap
		{
			get
			{
				return customStartCap;
			}
			set
			{
				if ( customStartCap == value )
					return ;
				
				if ( !Existing )
				{
					customStartCap = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkCustomStartCapTask(this)) ;
				customStartCap = value ;
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns/sets a user-defined ending cap for the link.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets a user-defined ending cap for the link.")]
		[Browsable(false)]
		public CustomLineCap CustomEndCap
		{
			get
			{
				return customEndCap;
			}
			set
			{
				if ( customEndCap == value )
					return ;
				
				if ( !Existing )
				{
					customEndCap = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkCustomEndCapTask(this)) ;
				customEndCap = value ;
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns/sets the destination arrow shape of the link
		/// </summary>
		[Category("Appearance"), NotifyParentProperty(true)]
		[Description("Returns/sets the destination arrow shape of the link")]
		public Arrow ArrowDst
		{
			get
			{
				return arrowDst ;
			}
			set
			{
				if ( arrowDst.Equals(value) )
					return ;

				if ( !Existing )
				{
					arrowDst = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkArrowDstTask(this)) ;
				// SetArrowDstInt subscribes this link's handlers to the new arrow's BeforeChange
				// and AfterChange events, so later edits made directly on the arrow object still
				// submit undo tasks and repaint the link.
				SetArrowDstInt(value) ;					
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the origin arrow shape of the link
		/// </summary>
		[Category("Appearance"), NotifyParentProperty(true)]
		[Description("Returns/sets the origin arrow shape of the link")]
		public Arrow ArrowOrg
		{
			get
			{
				return arrowOrg;
			}
			set
			{
  				if ( arrowOrg.Equals(value) )
					return ;

				if ( !Existing )
				{
					arrowOrg = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkArrowOrgTask(this)) ;
				SetArrowOrgInt(value) ;					
				af.IncrementChangedFlag(1);
			}
		}

		/// <summary>
		/// Returns/sets the arrow shape at the middle of each segment of the link
		/// </summary>
		[Category("Appearance"), NotifyParentProperty(true)]
		[Description("Returns/sets the arrow shape at the middle of each segment of the link")]
		public Arrow ArrowMid
		{
			get
			{
				return arrowMid;
			}
			set
			{
				if ( arrowMid.Equals(value) )
					return ;

				if ( !Existing )
				{
					arrowMid = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkArrowMidTask(this)) ;
				SetArrowMidInt(value) ;					
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Returns/sets the the Line object associated to the link
		/// </summary>
		[Category("Appearance"), NotifyParentProperty(true)]
		[Description("Returns/sets the the Line object associated to the link")]
		public Line Line
		{
			get
			{
				return line;
			}
			set
			{
				if ( line.Equals(value) )
					return ;

				if ( !Existing )
				{
					line = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkLineTask(this)) ;
				SetLineInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Returns/sets the jump style of the link. A jump is displayed at the 
		/// intersection of 2 links.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the jump style of the link. A jump is displayed at the intersection of 2 links.")]
		public Jump Jump
		{
			get
			{
				return jump;
			}
			set
			{
				if ( jump == value )
					return ;
			
				if ( !Existing )
				{
					jump = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkStyleTask(this, Action.Jump)) ;
				jump = value ;
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}
		
		/// <summary>
		/// Determines whether the link is stretchable or not
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the link is stretchable or not")]
		public bool Stretchable
		{
			get
			{
				return stretchable ;
			}
			set
			{
				if ( stretchable == value )
					return ;
			
				if ( !Existing )
				{
					stretchable = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkFlagTask(this, Action.Stretchable)) ;
				// Only the flag changes here; nothing in this class's drawing reads it, so no
				// invalidation follows.
				stretchable = value ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Determines whether the link is rigid or not
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the link is rigid or not")]
		public bool Rigid
		{
			get
			{
				return rigid ;
			}
			set
			{
				if ( rigid == value )
					return ;
			
				if ( !Existing )
				{
					rigid = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkFlagTask(this, Action.Rigid)) ;
				rigid = value ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Determines whether the link text can be drawn in the same direction
		/// as the link itself
		/// </summary>
		[Category("Appearance")]
		[Description("Determines whether the link text can be drawn in the same direction as the link itself")]
		public bool OrientedText
		{
			get
			{
				return orientedText ;
			}
			set
			{
				if ( orientedText == value )
					return ;
			
				if ( !Existing )
				{
					orientedText = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkFlagTask(this, Action.OrientedText)) ;
				SetOrientedTextInt(value) ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Determines whether it is possible to adjust the position of the last point
		/// of the link
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether it is possible to adjust the position of the last point of the link")]
		public bool AdjustDst
		{
			get
			{
				return adjustDst ;
			}
			set
			{
				if ( adjustDst == value )
					return ;
			
				if ( !Existing )
				{
					adjustDst = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkAdjustDstTask(this)) ;
				adjustDst = value ;
				// OnAdjustChanged recomputes the geometry. When adjustDst becomes false,
				// Invalidate(true) inside it calls CalcLinkTips with last set to true, which snaps
				// the end point back onto the destination outline.
				OnAdjustChanged() ;
				af.IncrementChangedFlag(1) ;
			}
		}
		
		/// <summary>
		/// Determines whether it is possible to adjust the position of the first point
		/// of the link
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether it is possible to adjust the position of the first point of the link")]
		public bool AdjustOrg
		{
			get
			{
				return adjustOrg ;
			}
			set
			{
				if ( adjustOrg == value )
					return ;
			
				if ( !Existing )
				{
					adjustOrg = value ;
					return ;
				}
			
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkAdjustOrgTask(this)) ;
				adjustOrg = value ;
				OnAdjustChanged() ;
				af.IncrementChangedFlag(1);
			}
		}
		
		/// <summary>
		/// Returns/sets a value that determines where the link origin point can be
		/// placed relatively to the origin node.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets a value that determines where the link origin point can be placed relatively to the origin node.")]
		public ConnectionStyle ConnectionStyleOrg
		{
			get
			{
				return connectionStyleOrg;
			}
			set
			{
				if ( connectionStyleOrg == value )
					return ;
				
				if ( !Existing )
				{
					connectionStyleOrg = value ;
					return ;
				}
				
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkStyleTask(this, Action.ConnectionStyleOrg)) ;
				connectionStyleOrg = value ;
				// Switching to Inside only moves an adjustable origin point that currently lies
				// outside the node, judged by org.HitTest. CalcLinkTips(true, ...) then recomputes
				// the origin from the node, and it recomputes the destination end only when
				// adjustDst is false.
				if (connectionStyleOrg == ConnectionStyle.Inside)
					if (adjustOrg && !org.HitTest(aptf[0]))
					{
						CalcLinkTips(true, !adjustDst) ;
						InvalidateItem() ;
					}
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns/sets a value that determines where the link end point can be
		/// placed relatively to the destination node.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets a value that determines where the link end point can be placed relatively to the destination node.")]
		public ConnectionStyle ConnectionStyleDst
		{
			get
			{
				return connectionStyleDst;
			}
			set
			{
				if ( connectionStyleDst == value )
					return ;
				
				if ( !Existing )
				{
					connectionStyleDst = value ;
					return ;
				}

				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkStyleTask(this, Action.ConnectionStyleDst)) ;
				connectionStyleDst = value ;
				// Mirror of ConnectionStyleOrg for the destination: an adjustable end point
				// outside dst is recomputed, and the origin is recomputed only when adjustOrg is
				// false.
				if (connectionStyleDst == ConnectionStyle.Inside)
					if (adjustDst && !dst.HitTest(aptf[aptf.Length-1]))
					{
						CalcLinkTips(!adjustOrg, true) ;
						InvalidateItem() ;
					}
				af.IncrementChangedFlag(1) ;
			}
		}

		/// <summary>
		/// Returns a reference to the link collection of points
		/// </summary>
		[Category("Data")]
		[Description("Returns a reference to the link collection of points")]
		[Browsable(false)]
		[SuppressMessageAttribute("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
		public LinkPointsCollection Points 
		{
			get
			{
				// The getter throws while Existing is false, so WriteXmlProperties, which reads
				// Points, needs a link that is in the graph.
				if ( !Existing )
					throw new AddFlowException(Resources.ItemMustBeInGraphError) ;
				return points ;
			}
		}

		internal bool Reflexive
		{
			get
			{
				// True for a self-connecting link; InitPoints gives such a link a four-point loop
				// instead of a straight pair of tips.
				return org == dst ;
			}
		}

		/// <summary>
		/// The .xmlSchema method. Do not use.
		/// </summary>
		public XmlSchema GetSchema ()
		{
			return null;
		}

		/// <summary>
		/// The .writeXml method. Do not use.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			// Produces a "Link" element whose attributes carry the serial numbers and whose
			// children carry the non-default properties.
			writer.WriteStartElement("Link") ;
			WriteXmlAttributes(writer);
			WriteXmlProperties(writer) ;
			writer.WriteEndElement();
		}

		private void WriteXmlAttributes (XmlWriter writer)
		{
			// FireBeforeWriteXMLLink runs before any attribute is written; a non-null result is
			// stored in the "Custom" attribute, and a null result leaves that attribute out.
			string customData = af.FireBeforeWriteXMLLink( this ) ;

			writer.WriteAttributeString("Index", XmlConvert.ToString(indexSerial));
			writer.WriteAttributeString("Org", XmlConvert.ToString(orgIndexSerial));
			writer.WriteAttributeString("Dst", XmlConvert.ToString(dstIndexSerial));
			if (customData != null)
				writer.WriteAttributeString("Custom", customData);
		}
		
		/// <summary>
		/// The .writeXmlProperties method. Do not use unless you know what you do.
		/// </summary>
		public virtual void WriteXmlProperties(XmlWriter writer)
		{
			// Each property is written only when its ShouldSerialize method reports a difference
			// from af.deflink. A reader therefore has to start from the same defaults, since
			// ReadXmlProperties leaves every field that has no element unchanged.
			if ( ShouldSerializeHidden() )
				writer.WriteElementString("Hidden", hidden ? "True" : "False") ;
			if ( ShouldSerializeSelectable() )
				writer.WriteElementString("Selectable", selectable ? "True" : "False") ;
			if ( ShouldSerializeLogical() )
					writer.WriteElementString("Logical", logical ? "True" : "False") ;
			if ( ShouldSerializeOwnerDraw() )
				writer.WriteElementString("OwnerDraw", ownerDraw ? "True" : "False") ;
			if ( ShouldSerializeOrientedText() )
				writer.WriteElementString("OrientedText", orientedText ? "True" : "False") ;
			if ( ShouldSerializeRigid() )
				writer.WriteElementString("Rigid", rigid ? "True" : "False") ;
			if ( ShouldSerializeAdjustOrg() )
				writer.WriteElementString("AdjustOrg", adjustOrg ? "True" : "False") ;
			if ( ShouldSerializeAdjustDst() )
				writer.WriteElementString("AdjustDst", adjustDst ? "True" : "False") ;
			if ( ShouldSerializeStretchable() )
				writer.WriteElementString("Stretchable", stretchable ? "True" : "False") ;
			if ( ShouldSerializeHighlightChildren() )
				writer.WriteElementString("HighlightChildren", highlightChildren ? "True" : "False") ;
			if ( ShouldSerializeRemoveChildren() )
				writer.WriteElementString("RemoveChildren", removeChildren ? "True" : "False") ;
			if ( ShouldSerializeLine() )
				line.WriteXml(writer) ;
			if ( ShouldSerializeShadow() )
				shadow.WriteXml(writer) ;
			if ( ShouldSerializeArrowDst() )
			{
				writer.WriteStartElement("ArrowDst") ;
				arrowDst.WriteXml(writer) ;
				writer.WriteEndElement() ;
			}
			if ( ShouldSerializeArrowOrg() )
			{
				writer.WriteStartElement("ArrowOrg") ;
				arrowOrg.WriteXml(writer) ;
				writer.WriteEndElement() ;
			}
			if ( ShouldSerializeArrowMid() )
			{
				writer.WriteStartElement("ArrowMid") ;
				arrowMid.WriteXml(writer) ;
				writer.WriteEndElement() ;
			}
			if ( ShouldSerializeStartCap() )
				writer.WriteElementString("StartCap", startCap.ToString()) ;
			if ( ShouldSerializeEndCap() )
				writer.WriteElementString("EndCap", endCap.ToString()) ;
			if ( ShouldSerializeJump() )
				writer.WriteElementString("Jump", jump.ToString()) ;
			if ( ShouldSerializeBackMode() )
				writer.WriteElementString("BackMode", backMode.ToString()) ;
			if ( ShouldSerializeDashStyle() )
				writer.WriteElementString("DashStyle", dashStyle.ToString()) ;
			if ( ShouldSerializeDrawWidth() )
				writer.WriteElementString("DrawWidth", drawWidth.ToString()) ;
			if ( ShouldSerializeConnectionStyleOrg() )
				writer.WriteElementString("ConnectionStyleOrg", connectionStyleOrg.ToString()) ;
			if ( ShouldSerializeConnectionStyleDst() )
				writer.WriteElementString("ConnectionStyleDst", connectionStyleDst.ToString()) ;
			if ( ShouldSerializeDrawColor() )
				writer.WriteElementString("DrawColor", drawColor.ToArgb().ToString()) ;
			if ( ShouldSerializeTextColor() )
				writer.WriteElementString("TextColor", textColor.ToArgb().ToString()) ;
			// Text, Tooltip and Url are written whenever they are non-empty, without consulting
			// their ShouldSerialize methods.
			if ( text != null && text.Length > 0 )
				writer.WriteElementString("Text", text) ;
			if ( tooltip != null && tooltip.Length > 0 )
				writer.WriteElementString("Tooltip", tooltip) ;
			if ( url != null && url.Length > 0 )
				writer.WriteElementString("Url", url) ;
			if ( ShouldSerializeFont() )
				AddFlow.FontToXML(writer, font) ;
			// Points are written only when the link has intermediate points or an adjustable end.
			// A plain two-point link with fixed ends stores no geometry and has its tips computed
			// from the nodes again after loading.
			if ( Points.Count > 2 || adjustOrg || adjustDst )
				PointsToXml(writer);
			af.FireWriteXMLLinkExtraData(writer, this) ;
		}

		private void PointsToXml(XmlWriter writer)
		{
			// End points appear only when their adjust flag is set, so the element count varies.
			// Example: a four-point link with only adjustOrg set writes points 0, 1 and 2, which
			// is three elements.
			if (adjustOrg)
			{
				writer.WriteStartElement("Point");
				PointF pt=Points[0];
				writer.WriteAttributeString("X", XmlConvert.ToString(pt.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(pt.Y));
				writer.WriteEndElement();
			}
			// The interior points 1 to Count-2 are always written; for a two-point link this loop
			// writes nothing.
			for (int i=1;i<Points.Count - 1; i++)
			{
				writer.WriteStartElement("Point");
				PointF pt=Points[i];
				writer.WriteAttributeString("X", XmlConvert.ToString(pt.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(pt.Y));
				writer.WriteEndElement();
			}
			if (adjustDst)
			{
				writer.WriteStartElement("Point");
				PointF pt=Points[Points.Count - 1];
				writer.WriteAttributeString("X", XmlConvert.ToString(pt.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(pt.Y));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The .readXml method. Do not use.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			String s = reader.GetAttribute("Index");
			if (s != null)
				indexSerial = XmlConvert.ToInt32(s);
			// "Index" is optional, but "Org" and "Dst" are read without a null check, so a link
			// element missing either attribute makes the conversion throw.
			orgIndexSerial = XmlConvert.ToInt32(reader.GetAttribute("Org"));
			dstIndexSerial = XmlConvert.ToInt32(reader.GetAttribute("Dst"));
			
			// A self-closing Link element carries no properties: Read moves past it and every
			// field keeps its constructed value.
			if ( reader.IsEmptyElement )
			{
				reader.Read();
				return ;
			}
			
			reader.ReadStartElement() ;
			ReadXmlProperties(reader);
			reader.ReadEndElement();
		}

		/// <summary>
		/// The .readXmlProperties method. Do not use unless you know what you do.
		/// </summary>
		public virtual void ReadXmlProperties(XmlReader reader)
		{
			// The loop runs while the reader sits on an element and stops at the parent's end tag,
			// which ReadXml then consumes. Each case must consume its whole element, or the same
			// element would be seen again on the next pass.
			aTemp = new ArrayList();
			while (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "Font":
						font = AddFlow.XMLToFont(reader);
						reader.Read();
						break;
					case "DrawColor":
						reader.ReadStartElement();
						drawColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "TextColor":
						reader.ReadStartElement();
						textColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "Line":
						line.ReadXml(reader) ;
						break;
					case "Shadow":
						shadow.ReadXml(reader) ;
						break;
					case "ArrowDst":
						arrowDst.ReadXml(reader) ;
						break ;
					case "ArrowOrg":
						arrowOrg.ReadXml(reader) ;
						break ;
					case "ArrowMid":
						arrowMid.ReadXml(reader) ;
						break ;
					case "StartCap":
						reader.ReadStartElement();
						// Enum values are parsed case-sensitively from the names that
						// WriteXmlProperties produced with ToString, so an unknown name makes
						// Enum.Parse throw.
						startCap = (LineCap) Enum.Parse(typeof(LineCap),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "EndCap":
						reader.ReadStartElement();
						endCap = (LineCap) Enum.Parse(typeof(LineCap),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "ConnectionStyleOrg":
						reader.ReadStartElement();
						connectionStyleOrg = (ConnectionStyle) Enum.Parse(typeof(ConnectionStyle),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "ConnectionStyleDst":
						reader.ReadStartElement();
						connectionStyleDst = (ConnectionStyle) Enum.Parse(typeof(ConnectionStyle),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "Jump":
						reader.ReadStartElement();
						jump = (Jump) Enum.Parse(typeof(Jump),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "BackMode":
						reader.ReadStartElement();
						backMode = (BackMode) Enum.Parse(typeof(BackMode),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "DashStyle":
						reader.ReadStartElement();
						dashStyle = (DashStyle) Enum.Parse(typeof(DashStyle),
							reader.ReadString(), false);
						reader.ReadEndElement();
						break ;
					case "DrawWidth":
						// ReadElementContentAsInt reads the content and moves past the end tag in
						// one call, so no ReadStartElement or ReadEndElement is needed here.
						drawWidth = (int) reader.ReadElementContentAsInt();
						break ;
					case "Selectable":
						reader.ReadStartElement() ;
						// Only the exact string "True" yields true; any other content, including
						// "true", reads as false.
						selectable = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "Hidden":
						reader.ReadStartElement() ;
						hidden = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "OwnerDraw":
						reader.ReadStartElement() ;
						ownerDraw = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;

					case "Logical":
						reader.ReadStartElement() ;
						logical = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;

					case "OrientedText":
						reader.ReadStartElement() ;
						orientedText = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;

					case "Rigid":
						reader.ReadStartElement() ;
						rigid = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "AdjustOrg":
						reader.ReadStartElement() ;
						adjustOrg = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "AdjustDst":
						reader.ReadStartElement() ;
						adjustDst = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "Stretchable":
						reader.ReadStartElement() ;
						stretchable = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "HighlightChildren":
						reader.ReadStartElement() ;
						highlightChildren = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "RemoveChildren":
						reader.ReadStartElement() ;
						removeChildren = reader.ReadString() == "True" ;
						reader.ReadEndElement() ;
						break ;
					case "Text":
						text = reader.ReadElementContentAsString() ;
						break ;
					case "Tooltip":
						tooltip = reader.ReadElementContentAsString() ;
						break ;
					case "Url":
						url = reader.ReadElementContentAsString() ;
						break ;
					case "Point":
						// X and Y are taken by attribute position, 0 then 1, which matches the
						// order in which PointsToXml writes them; Read then steps past the empty
						// Point element.
						float x = XmlConvert.ToSingle(reader.GetAttribute(0));
						float y = XmlConvert.ToSingle(reader.GetAttribute(1));
						aTemp.Add(new PointF(x, y));
						reader.Read();
						break;
					default :
						// Unknown elements go to FireReadXMLLinkExtraData, and that handler must
						// advance the reader past the element for the loop to progress.
						af.FireReadXMLLinkExtraData(reader, this) ;
						break ;
				}
			}
		}

		/// <summary>
		/// Reverses the direction of the link
		/// </summary>
		public void Reverse ()
		{
			// A link whose Existing is false is left untouched, with no exception.
			if ( !Existing ) return ;
			
			if (af.UndoAllowed)
				af.undo.SubmitTask(new ReverseLinkTask(this)) ;
			Reverse2() ;
			af.IncrementChangedFlag(1);
		}

		internal void Reverse2 ()
		{
			//Reverses lists of children nodes
			org.aLinks.Remove(this) ;
			dst.aLinks.Remove(this) ;
			Node tmp = org ;
			org = dst ;	// switches org and dst
			dst = tmp ;
			
			//Reverses the order of points
			PointF [] apt = aptf;
			// In-place reversal by swapping mirrored pairs. Example with 5 points: 0 swaps with 4,
			// 1 with 3, and index 2 stays where it is.
			int nb = aptf.Length ;
			for (int i = 0 ; i < nb / 2 ; i++)
			{
				PointF pt = apt [i] ;
				apt [i] = apt [nb - i - 1] ;
				apt [nb - i - 1] = pt ;
			}
			
			org.aLinks.Add(this) ;
			dst.aLinks.Add(this) ;

			// The first InvalidateItem covers the old area. After FixHVLinkPoints, CalcLinkTips
			// and CalcRect update the shape, the second call covers the new one.
			InvalidateItem() ;
			if (line.HVStyle)
				FixHVLinkPoints() ;
			// Only the ends that are not adjustable are recomputed against the swapped nodes; an
			// adjustable end keeps its stored coordinates.
			CalcLinkTips(!adjustOrg, !adjustDst) ;
			CalcRect() ;
			InvalidateItem() ;
		}

		/// <summary>
		/// Returns a clone of the link.
		/// The link is detached. No child is cloned.
		/// See also ICloneable interface.
		/// </summary>
		public object Clone ()
		{
			// The parameterless constructor runs Init first, and CloneProperties then overwrites
			// the copied fields. org and dst stay null, so the clone is not attached to any node.
			Link lnk = new Link() ;
			lnk.CloneProperties(this) ;
			return lnk ;
		}

		/// <summary>
		/// Removes the link from the graph
		/// </summary>
		public void Remove ()
		{
			if ( ! Existing )	return ;
			
			// Removal goes through the origin node's OutLinks collection rather than through code
			// in this class.
			org.OutLinks.Remove(this) ;
		}

		/// <summary>
		/// Returns the graphics path used to draw the link
		/// </summary>
		public GraphicsPath GetPath ()
		{
			// GetLinePath temporarily rewrites the end points of the array it is given and
			// restores them before returning, so aptf comes back unchanged.
			return GetLinePath(aptf) ;
		}

		/// <summary>ShouldSerializeOwnerDraw</summary>
		public override bool ShouldSerializeOwnerDraw()
		{
			// This method and those below compare a field with the same field of af.deflink.
			// WriteXmlProperties relies on them to skip default values, and their names follow the
			// ShouldSerializeXxx convention that Windows Forms designers look for.
			return !(ownerDraw == af.deflink.ownerDraw) ;
		}

		/// <summary>ShouldSerializeSelectable</summary>
		public override bool ShouldSerializeSelectable()
		{
			return !(selectable == af.deflink.selectable) ;
		}

		/// <summary>ShouldSerializeLogical</summary>
		public override bool ShouldSerializeLogical()
		{
			return !(logical == af.deflink.logical) ;
		}

		/// <summary>ShouldSerializeHidden</summary>
		public override bool ShouldSerializeHidden()
		{
			return !(hidden == af.deflink.hidden) ;
		}

		/// <summary>ShouldSerializeHighlightChildren</summary>
		public override bool ShouldSerializeHighlightChildren()
		{
			return !(highlightChildren == af.deflink.highlightChildren) ;
		}

		/// <summary>ShouldSerializeRemoveChildren</summary>
		public override bool ShouldSerializeRemoveChildren()
		{
			return !(removeChildren == af.deflink.removeChildren) ;
		}

		/// <summary>ShouldSerializeBackMode</summary>
		public override bool ShouldSerializeBackMode()
		{
			return !(backMode == af.deflink.backMode) ;
		}

		/// <summary>ShouldSerializeDrawColor</summary>
		public override bool ShouldSerializeDrawColor()
		{
			return !drawColor.Equals(af.deflink.drawColor) ;
		}

		/// <summary>ShouldSerializeTextColor</summary>
		public override bool ShouldSerializeTextColor()
		{
			return !textColor.Equals(af.deflink.textColor) ;
		}

		/// <summary>ShouldSerializeTooltip</summary>
		public override bool ShouldSerializeTooltip()
		{
			return !tooltip.Equals(af.deflink.tooltip) ;
		}

		/// <summary>ShouldSerializeUrl</summary>
		public override bool ShouldSerializeUrl()
		{
			return !url.Equals(af.deflink.url) ;
		}

		/// <summary>ShouldSerializeText</summary>
		public bool ShouldSerializeText()
		{
			return text != af.deflink.text ;
		}

		/// <summary>ShouldSerializeFont</summary>
		public bool ShouldSerializeFont()
		{
			return !font.Equals(af.deflink.font) ;
		}

		/// <summary>ShouldSerializeDrawWidth</summary>
		public bool ShouldSerializeDrawWidth()
		{
			return !(drawWidth == af.deflink.drawWidth) ;
		}

		/// <summary>ShouldSerializeDashStyle</summary>
		public bool ShouldSerializeDashStyle()
		{
			return !(dashStyle == af.deflink.dashStyle) ;
		}

		/// <summary>ShouldSerializeShadow</summary>
		public bool ShouldSerializeShadow()
		{
			return !shadow.Equals(af.deflink.shadow) ;
		}

		/// <summary>ShouldSerializeStartCap</summary>
		public bool ShouldSerializeStartCap()
		{
			return !(startCap == af.deflink.startCap) ;
		}

		/// <summary>ShouldSerializeEndCap</summary>
		public bool ShouldSerializeEndCap()
		{
			return !(endCap == af.deflink.endCap) ;
		}

		/// <summary>ShouldSerializeArrowDst</summary>
		public bool ShouldSerializeArrowDst()
		{
			return !arrowDst.Equals(af.deflink.arrowDst) ;
		}

		/// <summary>ShouldSerializeArrowOrg</summary>
		public bool ShouldSerializeArrowOrg()
		{
			return !arrowOrg.Equals(af.deflink.arrowOrg) ;
		}

		/// <summary>ShouldSerializeArrowMid</summary>
		public bool ShouldSerializeArrowMid()
		{
			return !arrowMid.Equals(af.deflink.arrowMid) ;
		}

		/// <summary>ShouldSerializeLine</summary>
		public bool ShouldSerializeLine()
		{
			return !line.Equals(af.deflink.line) ;
		}

		/// <summary>ShouldSerializeJump</summary>
		public bool ShouldSerializeJump()
		{
			return !(jump == af.deflink.jump) ;
		}

		/// <summary>ShouldSerializeStretchable</summary>
		public bool ShouldSerializeStretchable()
		{
			return !(stretchable == af.deflink.stretchable) ;
		}

		/// <summary>ShouldSerializeRigid</summary>
		public bool ShouldSerializeRigid()
		{
			return !(rigid == af.deflink.rigid) ;
		}

		/// <summary>ShouldSerializeOrientedText</summary>
		public bool ShouldSerializeOrientedText()
		{
			return !(orientedText == af.deflink.orientedText) ;
		}

		/// <summary>ShouldSerializeAdjustDst</summary>
		public bool ShouldSerializeAdjustDst()
		{
			return !(adjustDst == af.deflink.adjustDst) ;
		}

		/// <summary>ShouldSerializeAdjustOrg</summary>
		public bool ShouldSerializeAdjustOrg()
		{
			return !(adjustOrg == af.deflink.adjustOrg) ;
		}

		/// <summary>ShouldSerializeConnectionStyleOrg</summary>
		public bool ShouldSerializeConnectionStyleOrg()
		{
			return !(connectionStyleOrg == af.deflink.connectionStyleOrg) ;
		}

		/// <summary>ShouldSerializeConnectionStyleDst</summary>
		public bool ShouldSerializeConnectionStyleDst()
		{
			return !(connectionStyleDst == af.deflink.connectionStyleDst) ;
		}
		
		//--------------------------------------------------------------------

		/// <summary>
		/// Creates a link.
		/// </summary>
		public Link()
		{
			Init ();
		}

		/// <summary>
		/// Creates a link with the given text.
		/// </summary>
		public Link(string text)
		{
			Init ();
			this.text = text ;
		}

		/// <summary>
		/// Creates a link using the given default link properties.
		/// </summary>
		public Link(DefLink deflink)
		{
			InitWithDefLink (deflink);
		}

		/// <summary>
		/// Creates a link with the given text using the given default link properties.
		/// </summary>
		public Link(string text, DefLink deflink)
		{
			InitWithDefLink (deflink);
			this.text = text ;
		}
		
		private void Init()
		{
			// Built-in defaults for a link created without a DefLink; InitWithDefLink sets the
			// same fields from a DefLink instead.
			font = System.Windows.Forms.Control.DefaultFont ;
			drawColor = SystemColors.WindowText;
			textColor = SystemColors.WindowText;
			hidden = false ;
			logical = true ;
			selectable = true ;
			ownerDraw = false ;
			rigid = false ;
			adjustOrg = false ;
			adjustDst = false ;
			orientedText = false ;
			stretchable = true ;
			highlightChildren = true ;
			removeChildren = true ;
			
			startCap = LineCap.Flat ;
			endCap = LineCap.Flat ;
			customStartCap = null ;
			customEndCap = null;
			
			// The shadow offset is one eighth of the system icon size in each direction, and its
			// style starts at None.
			shadow = new Shadow(ShadowStyle.None, SystemColors.GrayText, 
				new Size(SystemInformation.IconSize.Width / 8, SystemInformation.IconSize.Height / 8));
			// Each sub-object gets a BeforeChange handler that submits an undo task and an
			// AfterChange handler that repaints. This is how edits made on the sub-object itself
			// reach the link.
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange) ;
			
			// Only the destination arrow is visible by default; the origin and middle arrows start
			// as ArrowStyle.None.
			arrowDst = new Arrow (ArrowStyle.Arrow, ArrowSize.Small, ArrowAngle.deg15, false) ;
			arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange);
			arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			arrowOrg = new Arrow (ArrowStyle.None, ArrowSize.Small, ArrowAngle.deg15, false) ;
			arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange);
			arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			arrowMid = new Arrow (ArrowStyle.None, ArrowSize.Small, ArrowAngle.deg15, false);
			arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
			arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			// Polyline with all three boolean options off is the default line.
			line = new Line (LineStyle.Polyline, false, false, false);
			line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
			line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange) ;

			jump = Jump.None ;
			connectionStyleOrg = ConnectionStyle.EveryWhere ;
			connectionStyleDst = ConnectionStyle.EveryWhere ;
			drawWidth = 1 ;
			dashStyle = DashStyle.Solid;
			backMode = BackMode.Transparent;
			
			org = null ;
			dst = null ;
			aptf2 = null ;
			// No geometry exists yet; InitPoints must fill aptf before drawing, hit testing or
			// CalcRect can run.
			aptf = null ;
			orgIndexSerial = 0 ;
			dstIndexSerial = 0 ;
			// The point collection only forwards calls to this link, so one instance is created
			// per link and never replaced.
			points = new LinkPointsCollection (this) ;
		}

		internal void InitWithDefLink(DefLink deflink)
		{
			if ( deflink == null ) return ;
			
			font = deflink.font ;
			drawColor = deflink.drawColor;
			textColor = deflink.textColor;
			hidden = deflink.hidden ;
			logical = deflink.logical ;
			selectable = deflink.selectable ;
			ownerDraw = deflink.ownerDraw ;
			backMode = deflink.backMode ;
			
			rigid = deflink.rigid ;
			adjustOrg = deflink.adjustOrg ;
			adjustDst = deflink.adjustDst ;
			orientedText = deflink.orientedText ;
			stretchable = deflink.stretchable ;
			highlightChildren = deflink.highlightChildren ;
			removeChildren = deflink.removeChildren ;
			

			startCap = deflink.startCap ;
			endCap = deflink.endCap ;
			// Custom caps are copied with CustomLineCap.Clone, so later changes to the DefLink's
			// cap objects do not reach this link.
			if (deflink.customStartCap != null)
				customStartCap = (System.Drawing.Drawing2D.CustomLineCap) deflink.customStartCap.Clone() ;
			if (deflink.customEndCap != null)
				customEndCap = (System.Drawing.Drawing2D.CustomLineCap) deflink.customEndCap.Clone() ;

			// Each sub-object takes the result of Clone on the default's object and then
			// subscribes this link's own handlers, as in Init.
			shadow = (Shadow) deflink.shadow.Clone() ;
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange) ;
			
			arrowDst = (Arrow) deflink.arrowDst.Clone() ;
			arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange);
			arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			arrowOrg = (Arrow) deflink.arrowOrg.Clone() ;
			arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange);
			arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			arrowMid = (Arrow) deflink.arrowMid.Clone() ;
			arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
			arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;

			line = (Line) deflink.line.Clone() ;
			line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
			line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange) ;

			jump = deflink.jump ;
			connectionStyleOrg = deflink.connectionStyleOrg;
			connectionStyleDst = deflink.connectionStyleDst;
			drawWidth = deflink.drawWidth ;
			dashStyle = deflink.dashStyle ;

			text = deflink.text ;
			tooltip = deflink.tooltip ;
			url = deflink.url ;
			
			org = null ;
			dst = null ;
			aptf2 = null ;
			aptf = null ;
			orgIndexSerial = 0 ;
			dstIndexSerial = 0 ;
			points = new LinkPointsCollection (this) ;
		}

		internal void Draw (Graphics grfx, PointF [] points, bool drawContents)
		{
			// With ownerDraw set, af.GetLinkDrawFlags decides which parts to paint. None skips
			// everything, and other values are tested bit by bit against Shape, Arrows and Text
			// below.
			LinkDrawFlags drawFlags = ownerDraw ?
				(LinkDrawFlags) af.GetLinkDrawFlags(grfx, this):
				LinkDrawFlags.All ;
			if (drawFlags == LinkDrawFlags.None)
				return ;

			Pen pen = new Pen (drawColor) ;
			// A zero width means one device pixel converted to world units, so a hairline keeps
			// the same thickness at any zoom.
			float wpen = drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(grfx, 1) : drawWidth ;
			pen.Width = wpen ;
		    pen.DashStyle = dashStyle;

			if ((drawFlags & LinkDrawFlags.Shape) == LinkDrawFlags.Shape)
			{
				GraphicsPath path = GetLinePath(points) ;
				
				// A double line is drawn as a stroke four times wider in the draw colour, covered
				// by a stroke half that width in af.BackColor, which leaves two parallel edges.
				// Example: drawWidth 2 draws at 8, then 4, and the last halving brings the pen
				// back to 2.
				if (line.doubleLine)
				{
					if (shadow.style != ShadowStyle.None)
						shadow.Draw (grfx, path, false, drawWidth * 4);
					pen.Width *= 4 ;
					grfx.DrawPath(pen, path);
					pen.Color = af.BackColor ;
					pen.Width /= 2 ;
					grfx.DrawPath(pen, path);
					pen.Width /= 2 ;
				}
				else
				{
					if (shadow.style != ShadowStyle.None)
						shadow.Draw (grfx, path, false, drawWidth);
					// Caps are applied only for the line stroke. A Custom cap is used only when a
					// CustomLineCap object exists.
					pen.EndCap = endCap ;
					if (pen.EndCap == LineCap.Custom)
						if (customEndCap != null)
					 		pen.CustomEndCap = customEndCap ;
					pen.StartCap = startCap ;
					if (pen.StartCap == LineCap.Custom)
						if (customStartCap != null)
							pen.CustomStartCap = customStartCap ;
						
					grfx.DrawPath(pen, path);
					
					// The caps are reset to Flat because the same pen later outlines the arrow
					// paths, which should not get the line's caps.
					pen.EndCap = LineCap.Flat ;
					pen.StartCap = LineCap.Flat ;
				}
				path.Dispose() ;
			}

			// Arrows are skipped entirely for double lines. The pen switches to a solid dash style
			// so arrow outlines are never dashed.
			if (drawContents && !(line.doubleLine))
			{
				pen.DashStyle = DashStyle.Solid ;
				
				if ((drawFlags & LinkDrawFlags.Arrows) == LinkDrawFlags.Arrows)
				{
					
					PointF ptFirst, ptLast ;
				
					// arrows
					if (endCap == LineCap.Flat && arrowDst.style != ArrowStyle.None)
					{
						// The destination arrow exists only while endCap is Flat; GetLinePath
						// applies the same test when it shortens the line. By default its
						// direction comes from the last segment.
						ptFirst = points[points.Length - 2] ;
						ptLast = points[points.Length - 1] ;
						// For splines the direction comes from a point three quarters along the
						// last curve segment, and for Beziers from a point near the curve's end,
						// so the arrow follows the curve rather than the chord.
						if (this.Line.style == LineStyle.Spline && points.Length > 2)
						{
							PointF ptPreFirst = points[points.Length - 3] ;
							ptFirst = GetFirstPointOfLastSegmentOfSpline(ptPreFirst, ptFirst, ptLast, ptLast) ;
						}
						else if (this.Line.style == LineStyle.Bezier)
						{
							// The Bezier branch reads points[0] to points[3] only, so it assumes
							// the four-point Bezier array that InitPoints creates.
							ptFirst = GetFirstPointOfLastSegmentOfBezier(points[0], points[1], points[2], points[3]) ;
						}

						GraphicsPath path = arrowDst.GetPathInt(ptFirst, ptLast, drawWidth) ;
						if (shadow.style != ShadowStyle.None)
							shadow.Draw (grfx, path, arrowDst.Filled, drawWidth);
						Color c = (arrowDst.Filled)	? drawColor: af.BackColor ;
						using (Brush brush = new SolidBrush(c))
							grfx.FillPath(brush, path) ;
						grfx.DrawPath(pen, path) ;
					}
					
					// arrow at the beginning of the link
					if (startCap == LineCap.Flat && arrowOrg.style != ArrowStyle.None)
					{
						ptFirst = points[1] ;
						ptLast = points[0] ;
						if (this.Line.style == LineStyle.Spline && points.Length > 2)
						{
							PointF ptPreFirst = points[2];
							ptFirst = GetFirstPointOfLastSegmentOfSpline(ptPreFirst, ptFirst, ptLast, ptLast) ;
						}
						else if (this.Line.style == LineStyle.Bezier)
						{
							// Passing the four Bezier points in reverse order evaluates the same
							// curve from the other end, giving a point near points[0] for the
							// origin arrow.
							ptFirst = GetFirstPointOfLastSegmentOfBezier(points[3], points[2], points[1], points[0]) ;
						}
						
						GraphicsPath path = arrowOrg.GetPathInt(ptFirst, ptLast, drawWidth) ;
						if (shadow.style != ShadowStyle.None)
							shadow.Draw (grfx, path, arrowOrg.Filled, drawWidth);
						Color c = (arrowOrg.Filled) ? drawColor: af.BackColor ;
						using (Brush brush = new SolidBrush(c))
							grfx.FillPath(brush, path) ;
						grfx.DrawPath(pen, path) ;
					}
					
					// arrow at the middle of the link
					if (arrowMid.style != ArrowStyle.None)
						if (line.CurveStyle == false)
							for (int i=0; i<points.Length - 1; i++)
							{
								// Middle arrows are drawn only for styles where line.CurveStyle is
								// false, one per segment, with that segment's midpoint as the
								// second point given to GetPathInt.
								ptFirst = points[i] ;
								ptLast = AddFlow.MiddlePoint(points[i], points[i+1]) ;
								
								GraphicsPath path = arrowMid.GetPathInt(ptFirst, ptLast, drawWidth) ;
								if (shadow.style != ShadowStyle.None)
									shadow.Draw (grfx, path, arrowMid.Filled, drawWidth);
								Color c = (arrowMid.Filled) ? drawColor: af.BackColor ;
								using (Brush brush = new SolidBrush(c))
									grfx.FillPath(brush, path) ;
								grfx.DrawPath(pen, path) ;
							}
				}
			}
			
			// The Text property is read here, so an override of Text in a derived class supplies
			// the drawn string.
			string sText = Text ;
			
			if (drawContents && sText != null && sText.Length > 0 && (drawFlags & LinkDrawFlags.Text) == LinkDrawFlags.Text)
			{
				// The text is anchored at the middle of the central segment. The graphics state is
				// saved so the translation and rotation below are undone in the finally block.
				PointF ptCenter = GetTextPosition() ;
				GraphicsState state = grfx.Save();
				try
				{
					grfx.TranslateTransform(ptCenter.X, ptCenter.Y);
					// GetTextAngle measures counter-clockwise with y pointing up. GDI+ rotates
					// clockwise for positive angles, hence the negation; 360 is treated like 0.
					int nAngle = orientedText ? GetTextAngle() : 0 ;
					if (nAngle != 0 && nAngle != 360)
						grfx.RotateTransform(-nAngle);
					Brush br = new SolidBrush(textColor) ;
					SizeF sz = grfx.MeasureString(sText, font) ;
					PointF pt ;
					// Opaque text is centred on the anchor over a filled box in af.BackColor,
					// while transparent text hangs below the anchor. CalcRect builds the same two
					// box shapes when it measures the bounds.
					if (backMode == BackMode.Opaque)
					{
						pt = new PointF(- sz.Width / 2, - sz.Height / 2) ;
						RectangleF rc = new RectangleF(pt, sz) ;
						using (Brush brush = new SolidBrush(af.BackColor))
							grfx.FillRectangle(brush, rc) ;
					}
					else
					{
						pt = new PointF (- sz.Width / 2, 0) ;
					}
					grfx.DrawString(sText, font, br, pt) ;
					br.Dispose() ;
				}
				finally
				{
					grfx.Restore(state);
				}
			}
			pen.Dispose() ;
		}

		internal override void Draw (Graphics grfx)
		{
			Draw (grfx, aptf, true) ;
		}

		internal override void DrawContour (Graphics grfx, Zoom zoom)
		{
		}
		
		private PointF GetFirstPointOfLastSegmentOfBezier(PointF pt0, PointF pt1, PointF pt2 , PointF pt3)
		{
			PointF ptLast = PointF.Empty;
			// Evaluates the cubic Bezier formula at t = 9/9.5, about 0.947, which gives a point on
			// the curve just before pt3 to use as the arrow's starting point.
			float t = 9.0f / 9.5f;
			ptLast.X = (1 - t) * (1 - t) * (1 - t) * pt0.X + 3 * t * (1 - t) * (1 - t) * pt1.X + 3 * t * t * (1 - t) * pt2.X
				+ t * t * t * pt3.X;
			ptLast.Y = (1 - t) * (1 - t) * (1 - t) * pt0.Y + 3 * t * (1 - t) * (1 - t) * pt1.Y + 3 * t * t * (1 - t) * pt2.Y
				+ t * t * t * pt3.Y;
			return ptLast;
		}

		private PointF GetFirstPointOfLastSegmentOfSpline(PointF pt0, PointF pt1, PointF pt2 , PointF pt3)
		{
			PointF ptLast = PointF.Empty ;
			// Same Hermite form as CanonicalSegment with tension 0.5, which matches the default
			// tension GraphicsPath.AddCurve uses. Called with (pre, first, last, last), it
			// describes the curve segment between the last two points.
			float tension = 0.5f ;
			
			float cx = tension * (pt2.X - pt0.X) ;
			float cy = tension * (pt2.Y - pt0.Y) ;		
			float dx = tension * (pt3.X - pt1.X) ;
			float dy = tension * (pt3.Y - pt1.Y);
			
			float ax = cx + dx + 2 * pt1.X - 2 * pt2.X ;
			float ay = cy + dy + 2 * pt1.Y - 2 * pt2.Y ;
			float bx = -2 * cx - dx - 3 * pt1.X + 3 * pt2.X ;
			float by = -2 * cy - dy - 3 * pt1.Y + 3 * pt2.Y ;
			float ex = cx ;
			float ey = cy ;
			float fx = pt1.X ;
			float fy = pt1.Y ;
			
			// At t = 0.75 the result lies three quarters along that last segment; the coordinates
			// are truncated to whole numbers.
			float t = 0.75f ;
			ptLast.X = (int) (ax * t * t * t + bx * t * t + ex * t + fx) ;
			ptLast.Y = (int) (ay * t * t * t + by * t * t + ey * t + fy) ;
			return ptLast ;
		}

		private GraphicsPath GetLinePath(PointF [] points)
		{
			GraphicsPath path = new GraphicsPath(); 
			PointF ptFirst, ptSecond, ptpResultFirst, ptpResultLast, ptLast ;
			// The original end points are saved here because both may be replaced below by
			// arrow-adjusted points.
			ptFirst = points[0] ;
			ptSecond = points[1] ;
			ptLast = points[points.Length - 2] ;
			ptpResultLast = points[points.Length - 1] ;
			
			// When a Flat-capped end has an arrow, the end point is swapped for the point returned
			// by GetAdjustedLastPoint for that arrow and width, so the stroke ends where the arrow
			// path begins.
			if (endCap == LineCap.Flat && arrowDst.style != ArrowStyle.None)
			{
				PointF ptp = arrowDst.GetAdjustedLastPoint(ptLast,
					ptpResultLast, drawWidth) ;
				points[points.Length - 1] = ptp ;
			}
			if (startCap == LineCap.Flat && arrowOrg.style != ArrowStyle.None)
			{
				PointF ptp = arrowOrg.GetAdjustedLastPoint(ptSecond,
					ptFirst, drawWidth) ;
				points[0] = ptp ;
			}
			
			// Beziers and splines use the points argument directly. Jumps and rounded corners go
			// through AddLineInter and AddLineRounded, which read the field aptf rather than this
			// argument.
			switch (line.style)
			{
				case LineStyle.Bezier :
					path.AddBeziers (points) ;
					break ;
				case LineStyle.Spline :
					path.AddCurve (points) ;
					break ;
				default :
					// Jumps take precedence over rounded corners; AddLineInter handles rounded
					// corners itself when both are set.
					if (jump != Jump.None)
						AddLineInter(path) ;
					else if (line.roundedCorner && points.Length > 2)
						AddLineRounded (path) ;
					else
						path.AddLines (points) ;
					break ;
			}
			// Restoring the ends is required because points is often aptf itself. Without it,
			// every paint would shorten the link again by the arrow adjustment.
			points[points.Length - 1] = ptpResultLast ;
			points[0] = ptFirst ;
			return path;
		}

		private void AddLineRounded (GraphicsPath path)
		{
			// Each interior corner k+1 gets a straight run to a point sizeRound before the corner,
			// then a Bezier whose two control points are the corner itself, ending sizeRound past
			// it. Example: from (0,100) to a corner at (100,100) and down to (100,200), size 5
			// gives start (95,100) and end (100,105).
			SizeF szRound = GetSizeOfRoundedCorners() ;
			
			PointF ptPost = aptf[0] ;
			for (int k=0 ; k<aptf.Length - 2 ; k++)
			{
				PointF ptStart = GetStartingPointOfRoundedCorner (k, szRound) ;
				PointF ptEnd = GetEndingPointOfRoundedCorner (k, szRound) ;
				// A zero-length neighbour segment makes a helper return PointF.Empty, and the
				// corner is then drawn sharp. A computed point that is exactly (0,0) is also
				// treated as Empty.
				if (ptStart.IsEmpty || ptEnd.IsEmpty)
				{
					path.AddLine (ptPost, aptf[k+1]) ;
					ptPost = aptf[k+1] ;
					continue ;
				}
				
				path.AddLine (ptPost, ptStart) ;
				path.AddBezier(ptStart, aptf[k+1], aptf[k+1], ptEnd) ;
				
				ptPost = ptEnd ;
			}
			path.AddLine (ptPost, aptf[aptf.Length - 1]) ;
		}

		private void AddLineInter(GraphicsPath path)
		{
			SizeF sz ;
			sz = GetSizeOfJumps();
			// ptPost is where the next piece of path starts: the end of the previous segment, a
			// rounded-corner exit, or a point carried forward over skipped collinear points.
			PointF ptPost = aptf[0] ;
			
			for (int i=0; i<aptf.Length-1; i++)
			{
				ArrayList alIntersections = new ArrayList();
				int nbInters = 0 ;
				// When the next point is collinear with the one after it, the iteration does
				// nothing, so ptCurrent stays put and the next pass handles a merged straight run.
				PointF ptCurrent = ptPost ;	// current point
				PointF ptNext = aptf[i+1] ;	// next point
				//if on horizontale or vertical line, ignore point if ptCurrent & ptNext are aligned with thenext current point
				if ( i>=aptf.Length-2 || !AddFlow.IsAligned(ptCurrent, ptNext, aptf[i+2]) )
				{
					//search links which intersects the link we must jump on
					bool previousParsed = false ;
					// Links are scanned in af.Items order until this link itself is reached, and
					// the scan stops on the next pass. Of two crossing links, only the one later
					// in the list draws the jump.
					for (int j=0; j<af.Items.Count; j++)
					{
						if (previousParsed)
							break ;
						
						Item itm = (Item) af.items[j] ;
						if (!(itm is Link))
							continue ;
						Link lnk = itm as Link ;
						// Hidden links, links whose own jump is None, and curved links are ignored
						// as crossing candidates.
						if (lnk.hidden || lnk.jump == Jump.None || lnk.line.CurveStyle)
							continue ;
						if (lnk == this)
							previousParsed = true ;
						RectangleF rcCurrent = lnk.RC ;
						// Candidates are skipped when af.IsRectIsInInvalidRegion reports true for
						// their bounds, or when their bounds miss this link's rc.
						if (af.IsRectIsInInvalidRegion(rcCurrent) || !rcCurrent.IntersectsWith(rc) )
							continue ;
						for (int k=0; k<lnk.aptf.Length - 1; k++)
						{
							if (previousParsed)
							{
								// For this link itself, segments from index i onward are excluded
								// and adjacent segments are skipped, so only non-adjacent earlier
								// segments are tested for self-crossings.
								if (k==i)
									break ;
								if (Math.Abs(k-i)==1)
									continue ;
							}
							
							PointF ptFirst = lnk.aptf[k] ;
							PointF ptLast = lnk.aptf[k+1] ;
							// Consecutive collinear segments of the other link are merged into one
							// span before the crossing test, which keeps points on a straight run
							// from producing extra jumps.
							while (k < lnk.aptf.Length - 2 )
							{
								if (!AddFlow.IsAligned(ptFirst, ptLast, lnk.aptf[k+2] ))
									break ;
								k++ ;
								ptLast = lnk.aptf[k+1] ;
							}
							if ( AddFlow.InterSeg (ptCurrent, ptNext, ptFirst, ptLast))
							{
								bool bCan = true;
								float x, y, x1, y1, a, b ;
								x = y = 0 ;
								x1 = y1 = 0 ;
								// The crossing point comes from line equations. A vertical segment
								// uses the other segment's slope at its x; both vertical, or equal
								// slopes, yields no jump. Example: this segment (0,10)-(20,10)
								// against (10,0)-(10,20) gives x1 = 10, y1 = 0 * (10 - 20) + 10 =
								// 10.
								if (ptCurrent.X == ptNext.X)
								{
									if (ptFirst.X == ptLast.X)
									{
										bCan = false ;
									}
									else
									{
										a = (ptFirst.Y-ptLast.Y)/(ptFirst.X-ptLast.X) ;
										x1 = ptCurrent.X ;
										y1 = a * (ptCurrent.X - ptLast.X) + ptLast.Y ;
									}
								}
								else
								{
									b = (ptNext.Y-ptCurrent.Y)/(ptNext.X-ptCurrent.X) ;
									if (ptLast.X == ptFirst.X)
									{
										x1 = ptFirst.X ;
										y1 = b * (ptFirst.X - ptNext.X) + ptNext.Y ;
									}
									else
									{
										a = (ptFirst.Y-ptLast.Y)/(ptFirst.X-ptLast.X) ;
										if (a != b)
										{
											x1 = -(ptNext.Y - b * ptNext.X - ptLast.Y + a*ptLast.X)/(b-a) ;
											y1 = a * (x1 - ptLast.X) + ptLast.Y ;
										}
										else
										{
											bCan = false ;
										}
									}
								}
								
								// A crossing that falls exactly on an end point of either segment
								// is not jumped, so links meeting at a corner or end point draw no
								// bump.
								if (bCan)
									if (x1 != ptCurrent.X || y1 != ptCurrent.Y)
										if (x1 != ptNext.X || y1 != ptNext.Y)
											if (x1 != ptFirst.X || y1 != ptFirst.Y)
												if (x1 != ptLast.X || y1 != ptLast.Y)
												{
													alIntersections.Add(new PointF(x1, y1));
													nbInters++ ;
												}
							}
						}
					}
					PointF ptp = new PointF(ptCurrent.X, ptCurrent.Y);
					// With several crossings on one segment, they are shifted so ptCurrent becomes
					// the origin, sorted by squared distance with ComparePoints, and shifted back,
					// so the jumps follow the drawing direction.
					if (nbInters>0)
					{
						if (nbInters>1)
						{
							for (int k = 0 ; k < nbInters ; k++)
							{
								PointF tmp = (PointF) alIntersections[k] ;
								tmp.X -= ptCurrent.X ;
								tmp.Y -= ptCurrent.Y ;
								alIntersections[k] = tmp ;
							}
							alIntersections.Sort(new ComparePoints()) ;
							for (int k = 0 ; k < nbInters ; k++)
							{
								PointF tmp = (PointF) alIntersections[k] ;
								tmp.X += ptCurrent.X ;
								tmp.Y += ptCurrent.Y ;
								alIntersections[k] = tmp ;
							}
						}
						
						float a, b, l, cosinus, sinus, h, w ;
						a = ptNext.X-ptCurrent.X ;
						b = ptCurrent.Y - ptNext.Y ;
						// a and b are the segment direction with y pointing up; cosinus and sinus
						// derive from them.
						l = (float) Math.Sqrt(a * a + b * b) ;
						if (l == 0) continue ;
						cosinus = a / l ;
						sinus = b / l ;
						// h and w tilt the jump's entry and exit points to follow the segment. A
						// mostly horizontal segment steps sz.Width along x and h along y, and a
						// mostly vertical one steps w along x and sz.Height along y.
						h = sz.Height * sinus ;
						w = sz.Width * cosinus ;
						// t is the segment's angle from the x axis in degrees, between 0 and 180
						// because it comes from Acos. It sets the arc's start angle; 3.14159
						// stands in for pi here.
						float t = (float) (180.0 / 3.14159 * Math.Acos(cosinus)) ;
						for (int k = 0 ; k < nbInters ; k++)
						{
							PointF ptCenter = (PointF) alIntersections[k] ;
							PointF ptLeft, ptRight ;
							// A crossing within one jump size of the previous one is skipped, so
							// overlapping jumps are never drawn.
							if (k > 0)
							{
								PointF ptPrevious = (PointF)alIntersections[k-1] ;
								if (ptCenter.X > ptPrevious.X-sz.Width && ptCenter.X < ptPrevious.X+sz.Width &&
									ptCenter.Y > ptPrevious.Y-sz.Height && ptCenter.Y < ptPrevious.Y+sz.Height)
									continue ;
							}
							
							ptLeft = new PointF() ;
							ptRight = new PointF() ;
							RectangleF rcArc = new RectangleF (
								ptCenter.X - sz.Width, ptCenter.Y - sz.Height,
								2 * sz.Width, 2 * sz.Height) ;
							// The branch follows the dominant axis of the segment, and the signs
							// of a or b order ptLeft before ptRight along the drawing direction.
							if (Math.Abs(a) >= Math.Abs(b))
							{
								if (a >=0)
								{
									ptLeft.X = ptCenter.X - sz.Width;
									ptLeft.Y = ptCenter.Y + h ;
									ptRight.X = ptCenter.X + sz.Width;
									ptRight.Y = ptCenter.Y - h ;
								}
								else
								{
									ptLeft.X = ptCenter.X + sz.Width;
									ptLeft.Y = ptCenter.Y + h ;
									ptRight.X = ptCenter.X - sz.Width;
									ptRight.Y = ptCenter.Y - h ;
								}
							}
							else
							{
								if (b>=0)
								{
									ptLeft.X = ptCenter.X - w;
									ptLeft.Y = ptCenter.Y + sz.Height;
									ptRight.X = ptCenter.X + w;
									ptRight.Y = ptCenter.Y - sz.Height;
								}
								else
								{
									ptLeft.X = ptCenter.X - w;
									ptLeft.Y = ptCenter.Y - sz.Height;
									ptRight.X = ptCenter.X + w;
									ptRight.Y = ptCenter.Y + sz.Height;
								}
							}
							// The path runs straight to ptLeft; the jump itself is added next, and
							// the following line starts again at ptRight.
							path.AddLine(ptp, ptLeft) ;
							ptp = new PointF(ptRight.X, ptRight.Y) ;
							switch (jump)
							{
								case Jump.Arc:
									float dbSA, dbSW ;
									// The start angle follows t, and the sign of the 180-degree
									// sweep decides which half of the ellipse rcArc becomes the
									// bump, depending on how ptLeft and ptRight are placed.
									if (ptLeft.Y < ptRight.Y)
										dbSA = t + 180 ;
									else
										dbSA = -t + 180 ;
									if (ptLeft.X < ptRight.X)
										dbSW = 180 ;
									else
										dbSW = -180 ;
									path.AddArc(rcArc, dbSA, dbSW);
									break ;
								case Jump.Break:
									// StartFigure leaves a gap: nothing joins ptLeft to ptRight,
									// and the next AddLine opens a new figure at ptRight.
									path.StartFigure () ;
									break ;
							}
						}
					}
					// Rounded corners are combined with jumps here, using the same corner helpers
					// as AddLineRounded. The last segment has no corner and ends at aptf[i+1].
					if (line.roundedCorner && aptf.Length > 2 && i<aptf.Length - 2)
					{
						SizeF szRound = GetSizeOfRoundedCorners() ;
						PointF ptStart = GetStartingPointOfRoundedCorner (i, szRound) ;
						PointF ptEnd = GetEndingPointOfRoundedCorner (i, szRound) ;
						if (ptStart.IsEmpty || ptEnd.IsEmpty)
						{
							path.AddLine (ptp, aptf[i+1]) ;
							ptPost = aptf[i+1] ;
						}
						else
						{
							path.AddLine (ptp, ptStart) ;
							path.AddBezier(ptStart, aptf[i+1], aptf[i+1], ptEnd) ;
							ptPost = ptEnd ;
						}
					}
					else
					{
						path.AddLine (ptp, aptf[i+1]) ;
						ptPost = aptf[i+1] ;
					}
				}
			}
		}

		private PointF GetStartingPointOfRoundedCorner (int k, SizeF sizeRound)
		{
			// b is negated so the direction is measured with y pointing up, which is why sinus is
			// added to Y here and subtracted in GetEndingPointOfRoundedCorner.
			float a = aptf[k+1].X-aptf[k].X ;
			float b = aptf[k].Y - aptf[k+1].Y ;
			float l = (float) Math.Sqrt(a * a + b * b) ;
			if (l>0)
			{
				float cosinus = a / l ;
				float sinus = b / l ;
				return new PointF (
					aptf[k+1].X - sizeRound.Width * cosinus,
					aptf[k+1].Y + sizeRound.Height * sinus);
			}
			// A zero-length incoming segment returns PointF.Empty, which callers treat as a
			// request for a sharp corner.
			return PointF.Empty ;
		}

		private PointF GetEndingPointOfRoundedCorner (int k, SizeF sizeRound)
		{
			// The outgoing segment from aptf[k+1] to aptf[k+2] gives the direction in which the
			// exit point is placed, sizeRound past the corner.
			float a = aptf[k+2].X-aptf[k+1].X ;
			float b = aptf[k+1].Y - aptf[k+2].Y ;
			float l = (float) Math.Sqrt(a * a + b * b) ;
			if (l>0)
			{
				float cosinus = a / l ;
				float sinus = b / l ;
				return new PointF (
					aptf[k+1].X + sizeRound.Width * cosinus,
					aptf[k+1].Y - sizeRound.Height * sinus);
			}
			return PointF.Empty ;
		}

		private SizeF GetSizeOfRoundedCorners()
		{
			SizeF sz = SizeF.Empty ;
			// Small, Medium and Large give 1, 2 and 4 times roundSizeScale, for example 5, 10 and
			// 20 with a 32-pixel icon. Any other value leaves the size empty, which puts both
			// corner points on the corner itself.
			switch (af.roundedCornerSize)
			{
				case RoundedCornerSize.Small :
					sz = new SizeF (roundSizeScale, roundSizeScale) ;
					break ;
				case RoundedCornerSize.Medium :
					sz = new SizeF (roundSizeScale * 2, roundSizeScale * 2) ;
					break ;
				case RoundedCornerSize.Large :
					sz = new SizeF (roundSizeScale * 4, roundSizeScale * 4) ;
					break ;
			}
			return sz ;
		}

		private SizeF GetSizeOfJumps()
		{
			SizeF sz = SizeF.Empty ;
			// Integer arithmetic truncates: with a scale of 5, Small gives 10/3 = 3, Medium 5 and
			// Large 20/3 = 6.
			switch (af.jumpSize)
			{
				case JumpSize.Small :
					sz = new SizeF (jumpSizeScale * 2/3, jumpSizeScale * 2/3) ;
					break ;
				case JumpSize.Medium :
					sz = new SizeF (jumpSizeScale, jumpSizeScale) ;
					break ;
				case JumpSize.Large :
					sz = new SizeF (jumpSizeScale * 4/3, jumpSizeScale * 4/3) ;
					break ;
			}
			return sz ;
		}

		internal override void InvalidateHandles()
		{
			// Nothing is invalidated while Existing is false, while af.repaint is non-zero, or for
			// a link that cannot be selected.
			if (!Existing || af.repaint != 0 || !selectable) return ;

			// uptdate rect in bezier style
			if (line.style == LineStyle.Bezier)
			{
				// Bezier control points can lie outside rc, so rc is widened to include aptf[1]
				// and aptf[2] for one InvalidateItem call and then restored.
				RectangleF rcOld = rc ;
				rc = RectangleF.FromLTRB(
					(float) Math.Min(rc.Left, aptf[1].X),
					(float) Math.Min(rc.Top, aptf[1].Y),
					(float) Math.Max(rc.Right, aptf[1].X),
					(float) Math.Max(rc.Bottom, aptf[1].Y)
					) ;
				rc = RectangleF.FromLTRB(
					(float) Math.Min(rc.Left, aptf[2].X),
					(float) Math.Min(rc.Top, aptf[2].Y),
					(float) Math.Max(rc.Right, aptf[2].X),
					(float) Math.Max(rc.Bottom, aptf[2].Y)
					) ;
				
				InvalidateItem() ;
				rc = rcOld ;
			}
			// Handles are invalidated in device coordinates: each handle point is converted and a
			// square of selGrabSize + 2 pixels around it is invalidated.
			Graphics grfx = af.CreateGraphics() ;
			af.CoordinatesDeviceToWorld(grfx) ;
			SizeF sz = new SizeF(af.selGrabSize + 2, af.selGrabSize + 2);
			
			bool bNewPts = line.NewPointsAllowed;
			// When new points are allowed, a handle also sits at each segment midpoint, giving 2n
			// - 1 handles. Example: 3 points give 5 handles; an even i maps to aptf[i/2], and an
			// odd i maps to the midpoint of aptf[i/2] and aptf[i/2+1].
			int nHandles = bNewPts ? aptf.Length * 2 - 1 : aptf.Length ;

			for (int i = 0 ; i < nHandles ; i++)
			{
				PointF pt ;
				if (bNewPts)
				{
					if ((i % 2) == 0)
						pt = aptf[i / 2] ;
					else
						pt = AddFlow.MiddlePoint(aptf[i / 2], aptf[i / 2 + 1]);
				}
				else
					pt = aptf[i] ;
				pt = AddFlow.PointWorldToDevice (grfx, pt) ;
				RectangleF rcLocal = RectangleF.FromLTRB(
					pt.X - sz.Width / 2, 
					pt.Y - sz.Height / 2,
					pt.X + sz.Width / 2, 
					pt.Y + sz.Height/ 2
					) ;
				af.Invalidate(Rectangle.Round(rcLocal)) ;
			}
			grfx.Dispose() ;
		}

		internal override void InvalidateItem ()
		{
			// Returns early under the same Existing and af.repaint conditions as
			// InvalidateHandles, but without the selectable test.
			if (!Existing || af.repaint != 0) return ;			
			
			Graphics grfx = af.CreateGraphics() ;
			af.CoordinatesDeviceToWorld(grfx) ;
			RectangleF rcInv = RC ;
			rcInv = AddFlow.RectWorldToDevice (grfx, rcInv) ;
			// The device rectangle is widened by the pen width, the grab size and five times
			// Arrow.sizeArr, so the repaint also reaches caps, arrows and handles that extend past
			// the point bounds.
			rcInv.Inflate (drawWidth, drawWidth) ;
			rcInv.Inflate (af.selGrabSize, af.selGrabSize) ;
			float inf = 5 * Arrow.sizeArr ;
			rcInv.Inflate (inf, inf) ;
			af.Invalidate(Rectangle.Round(rcInv)) ;
			grfx.Dispose();
		}

		internal void Invalidate (bool change)
		{
			// Callers pair Invalidate(false) before a change with Invalidate(true) after it: the
			// first repaints the old area, and the second recomputes tips and bounds and repaints
			// the new area.
			if (change)
			{
				// Tips are skipped only when both ends are adjustable, which is the one case where
				// CalcLinkTips would change nothing.
				if ( !adjustOrg || !adjustDst )
					CalcLinkTips(!adjustOrg, !adjustDst) ;

				CalcRect() ;
				af.UpdateRect2(rcSeg);
			}
			InvalidateItem() ;
			InvalidateHandles() ;
		}

		private class ComparePoints : IComparer
		{
			public int Compare(object o1, object o2)
			{
				PointF pt1 = (PointF) o1 ;
				PointF pt2 = (PointF) o2 ;
				// Points are ordered by squared distance from the origin, truncated to int, so
				// points at equal truncated distances compare equal: (3,4) and (5,0) both give 25.
				int dist1 = (int) (pt1.X * pt1.X + pt1.Y * pt1.Y) ;
				int dist2 = (int) (pt2.X * pt2.X + pt2.Y * pt2.Y) ;
				if (dist1 != dist2)
				{
					if (dist1 <= dist2)
						return -1 ;
					else return 1 ;
				}
				return 0 ;
			}
		}

		internal void ChangeLineStyle()
		{
			// An adjustable end is represented by a zero-size rectangle at its current point, so
			// the new route keeps that point and otherwise starts from the node's rectangle.
			RectangleF rcFirst ;
			if (adjustOrg)
				rcFirst = RectangleF.FromLTRB(
					aptf[0].X, aptf[0].Y,
					aptf[0].X, aptf[0].Y
					);
			else
				rcFirst = org.rc ;
			RectangleF rcLast ;
			if (adjustDst)
				rcLast = RectangleF.FromLTRB(
					aptf[aptf.Length - 1].X, aptf[aptf.Length - 1].Y,
					aptf[aptf.Length - 1].X, aptf[aptf.Length - 1].Y
					);
			else
				rcLast = dst.rc ;
			PointF ptFirstC = AddFlow.CenterPoint(rcFirst) ;
			PointF ptLastC = AddFlow.CenterPoint(rcLast) ;

			PointF [] aptfNew = null ;

			switch (line.style)
			{
				// Example for VH: org rect (0,0,100,50) with centre (50,25), dst rect
				// (200,100,100,50) with centre (250,125). The link leaves the org bottom at
				// (50,50), turns at (50,125) and reaches the dst left side at (200,125).
				case LineStyle.VH :
					aptfNew = new PointF[3] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[0].Y = ptLastC.Y > ptFirstC.Y ? rcFirst.Bottom : rcFirst.Top;
					aptfNew[2].X = ptLastC.X > ptFirstC.X ? rcLast.Left : rcLast.Right;
					aptfNew[2].Y = ptLastC.Y ;
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[1].Y = aptfNew[2].Y ;
					break ;
				case LineStyle.HV :
					aptfNew = new PointF[3] ;
					aptfNew[0].X = ptLastC.X > ptFirstC.X ? rcFirst.Right : rcFirst.Left;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[2].X = ptLastC.X ;
					aptfNew[2].Y = ptLastC.Y > ptFirstC.Y ? rcLast.Top : rcLast.Bottom;
					aptfNew[1].X = aptfNew[2].X ;
					aptfNew[1].Y = aptfNew[0].Y ;
					break ;
				case LineStyle.VHV :
					aptfNew = new PointF[4] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[3].X = ptLastC.X ;
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[2].X = aptfNew[3].X ;
					// When dst reaches lower than org, the link leaves the org bottom. If dst lies
					// wholly below, it enters the dst top and the horizontal leg sits halfway;
					// otherwise it enters the dst bottom and the leg runs one dst height below it.
					if (rcLast.Bottom > rcFirst.Bottom)
					{
						aptfNew[0].Y = rcFirst.Bottom ;
						if (rcLast.Top > rcFirst.Bottom)
						{
							aptfNew[3].Y = rcLast.Top ;
							aptfNew[1].Y = (aptfNew[0].Y + aptfNew[3].Y) / 2;
						}
						else
						{
							aptfNew[3].Y = rcLast.Bottom ;
							aptfNew[1].Y = aptfNew[3].Y + rcLast.Height ;
						}
					}
					else
					{
						aptfNew[0].Y = rcFirst.Top ;
						if (rcLast.Bottom < rcFirst.Top)
						{
							aptfNew[3].Y = rcLast.Bottom ;
							aptfNew[1].Y = (aptfNew[0].Y + aptfNew[3].Y) / 2;
						}
						else
						{
							aptfNew[3].Y = rcLast.Top ;
							aptfNew[1].Y = Math.Max(0, aptfNew[3].Y - rcLast.Height) ;
						}
					}
					aptfNew[2].Y = aptfNew[1].Y ;
					break ;
				case LineStyle.HVH :
					aptfNew = new PointF[4] ;
					// HVH mirrors VHV on the x axis: the right sides are compared, and the
					// vertical leg sits halfway when the nodes are apart, or one dst width outside
					// when they overlap horizontally.
					if (rcLast.Right > rcFirst.Right)
					{
						aptfNew[0].X = rcFirst.Right ;
						if (rcLast.Left > rcFirst.Right)
						{
							aptfNew[3].X = rcLast.Left ;
							aptfNew[1].X = (aptfNew[0].X + aptfNew[3].X) / 2;
						}
						else
						{
							aptfNew[3].X = rcLast.Right ;
							aptfNew[1].X = aptfNew[3].X + rcLast.Width ;
						}
					}
					else
					{
						aptfNew[0].X = rcFirst.Left ;
						if (rcLast.Right < rcFirst.Left)
						{
							aptfNew[3].X = rcLast.Right ;
							aptfNew[1].X = (aptfNew[0].X + aptfNew[3].X) / 2;
						}
						else
						{
							aptfNew[3].X = rcLast.Left ;
							aptfNew[1].X = Math.Max(0, aptfNew[3].X - rcLast.Width) ;
						}
					}
					aptfNew[2].X = aptfNew[1].X ;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[3].Y = ptLastC.Y ;
					aptfNew[1].Y = aptfNew[0].Y ;
					aptfNew[2].Y = aptfNew[3].Y ;
					break ;
				case LineStyle.VHVH :
					aptfNew = new PointF[5] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[0].Y = ptLastC.Y > ptFirstC.Y ? rcFirst.Bottom : rcFirst.Top ;
					aptfNew[4].X = ptLastC.X > ptFirstC.X ? rcLast.Left : rcLast.Right;
					aptfNew[4].Y = ptLastC.Y ;
					
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[1].Y = (aptfNew[0].Y + aptfNew[4].Y) / 2;
					aptfNew[2].X = (aptfNew[0].X + aptfNew[4].X) / 2;
					aptfNew[2].Y = aptfNew[1].Y ;
					aptfNew[3].X = aptfNew[2].X ;
					aptfNew[3].Y = aptfNew[4].Y ;
					
					// If the turn point next to an end lands inside that end's rectangle, the leg
					// is pushed out by one width or height, clamped at 0 on the low side, so the
					// route does not pass through the node.
					if (rcLast.Contains(aptfNew[3]))
					{
						if (aptfNew[4].X == rcLast.Right)
							aptfNew[3].X = aptfNew[4].X + rcLast.Width ;
						else
							aptfNew[3].X = Math.Max(0, aptfNew[4].X - rcLast.Width) ;
						aptfNew[2].X = aptfNew[3].X ;
					}
					if (rcFirst.Contains(aptfNew[1]))
					{
						if (aptfNew[0].Y == rcFirst.Bottom)
							aptfNew[1].Y = aptfNew[0].Y + rcFirst.Height ;
						else
							aptfNew[1].Y = Math.Max(0, aptfNew[0].Y - rcFirst.Height) ;
						aptfNew[2].Y = aptfNew[1].Y ;
					}
					break ;
				case LineStyle.HVHV :
					aptfNew = new PointF[5] ;
					aptfNew[0].X = ptLastC.X > ptFirstC.X ? rcFirst.Right : rcFirst.Left ;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[4].X = ptLastC.X ;
					aptfNew[4].Y = ptLastC.Y > ptFirstC.Y ? rcLast.Top : rcLast.Bottom ;
					
					aptfNew[1].X = (aptfNew[0].X + aptfNew[4].X) / 2;
					aptfNew[1].Y = aptfNew[0].Y ;
					aptfNew[2].X = aptfNew[1].X ;
					aptfNew[2].Y = (aptfNew[0].Y + aptfNew[4].Y) / 2;
					aptfNew[3].X = aptfNew[4].X ;
					aptfNew[3].Y = aptfNew[2].Y ;
					
					if (rcLast.Contains(aptfNew[3]))
					{
						if (aptfNew[4].Y == rcLast.Bottom)
							aptfNew[3].Y = aptfNew[4].Y + rcLast.Height ;
						else
							aptfNew[3].Y = Math.Max(0, aptfNew[4].Y - rcLast.Height) ;
						aptfNew[2].Y = aptfNew[3].Y ;
					}
					if (rcFirst.Contains(aptfNew[1]))
					{
						if (aptfNew[0].X == rcFirst.Right)
							aptfNew[1].X = aptfNew[0].X + rcFirst.Width ;
						else
							aptfNew[1].X = Math.Max(0, aptfNew[0].X - rcFirst.Width) ;
						aptfNew[2].X = aptfNew[1].X ;
					}
					break ;
				// The six- to eight-point styles use fixed detours: the legs step away from each
				// node by one node width or height, clamped at 0 where subtracted, and the middle
				// legs meet at halfway coordinates.
				case LineStyle.VHVHV :
					aptfNew = new PointF[6] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[0].Y = ptLastC.Y > ptFirstC.Y ? rcFirst.Top : rcFirst.Bottom ;
					aptfNew[5].X = ptLastC.X ;
					aptfNew[5].Y = ptLastC.Y > ptFirstC.Y ? rcLast.Bottom : rcLast.Top;
					
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[1].Y = Math.Max(0, aptfNew[0].Y - rcFirst.Height) ;
					aptfNew[2].X = (aptfNew[0].X + aptfNew[5].X) / 2 ;
					aptfNew[2].Y = aptfNew[1].Y ;
					aptfNew[4].X = aptfNew[5].X ;
					aptfNew[4].Y = aptfNew[5].Y + rcLast.Height ;
					aptfNew[3].X = aptfNew[2].X ;
					aptfNew[3].Y = aptfNew[4].Y ;
					break ;
				case LineStyle.HVHVH :
					aptfNew = new PointF[6] ;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[0].X = ptLastC.X > ptFirstC.X ? rcFirst.Left : rcFirst.Right ;
					aptfNew[5].Y = ptLastC.Y ;
					aptfNew[5].X = ptLastC.X > ptFirstC.X ? rcLast.Right : rcLast.Left ;
					
					aptfNew[1].Y = aptfNew[0].Y ;
					aptfNew[1].X = Math.Max(0, aptfNew[0].X - rcFirst.Width) ;
					aptfNew[2].Y = (aptfNew[0].Y + aptfNew[5].Y) / 2 ;
					aptfNew[2].X = aptfNew[1].X ;
					aptfNew[4].Y = aptfNew[5].Y ;
					aptfNew[4].X = aptfNew[5].X + rcLast.Width ;
					aptfNew[3].Y = aptfNew[2].Y ;
					aptfNew[3].X = aptfNew[4].X ;
					break ;
				case LineStyle.VHVHVH :
					aptfNew = new PointF[7] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[0].Y = ptLastC.Y > ptFirstC.Y ? rcFirst.Top : rcFirst.Bottom ;
					aptfNew[6].X = ptLastC.X > ptFirstC.X ? rcLast.Right : rcLast.Left;
					aptfNew[6].Y = ptLastC.Y ;
					
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[1].Y = Math.Max(0, aptfNew[0].Y - rcFirst.Height) ;
					aptfNew[5].X = aptfNew[6].X + rcLast.Width ;
					aptfNew[5].Y = aptfNew[6].Y ;
					aptfNew[2].X = (ptFirstC.X + ptLastC.X) / 2 ;
					aptfNew[2].Y = aptfNew[1].Y ;
					aptfNew[4].X = aptfNew[5].X ;
					aptfNew[4].Y = aptfNew[5].Y + rcLast.Height ;
					aptfNew[3].X = aptfNew[2].X ;
					aptfNew[3].Y = aptfNew[4].Y ;
					break ;
				case LineStyle.HVHVHV :
					aptfNew = new PointF[7] ;
					aptfNew[0].X = ptLastC.X > ptFirstC.X ? rcFirst.Right : rcFirst.Left ;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[6].X = ptLastC.X ;
					aptfNew[6].Y = ptLastC.Y > ptFirstC.Y ? rcLast.Bottom : rcLast.Top;
					
					aptfNew[1].X = aptfNew[0].X + rcFirst.Width ;
					aptfNew[1].Y = aptfNew[0].Y ;
					aptfNew[5].X = aptfNew[6].X ;
					aptfNew[5].Y = aptfNew[6].Y + rcLast.Height ;
					aptfNew[2].X = aptfNew[1].X ;
					aptfNew[2].Y = (ptFirstC.Y + ptLastC.Y) / 2 ;
					aptfNew[4].X = aptfNew[5].X + rcLast.Width ;
					aptfNew[4].Y = aptfNew[5].Y ;
					aptfNew[3].X = aptfNew[4].X ;
					aptfNew[3].Y = aptfNew[2].Y  ;
					break ;
				case LineStyle.VHVHVHV :
					aptfNew = new PointF[8] ;
					aptfNew[0].X = ptFirstC.X ;
					aptfNew[0].Y = ptLastC.Y > ptFirstC.Y ? rcFirst.Top : rcFirst.Bottom;
					aptfNew[1].X = aptfNew[0].X ;
					aptfNew[1].Y = Math.Max(0, aptfNew[0].Y - rcFirst.Height) ;
					aptfNew[2].X = Math.Max(0, aptfNew[1].X - rcFirst.Width) ;
					aptfNew[2].Y = aptfNew[1].Y ;
					aptfNew[7].Y = ptLastC.Y > ptFirstC.Y ? rcLast.Bottom : rcLast.Top;
					aptfNew[7].X = ptLastC.X ;
					aptfNew[6].X = aptfNew[7].X ;
					aptfNew[6].Y = aptfNew[7].Y + rcLast.Height ;
					aptfNew[5].X = aptfNew[6].X + rcLast.Width ;
					aptfNew[5].Y = aptfNew[6].Y ;
					
					aptfNew[3].X = aptfNew[2].X ;
					aptfNew[3].Y = (ptFirstC.Y + ptLastC.Y) / 2 ;
					aptfNew[4].X = aptfNew[5].X ;
					aptfNew[4].Y = (ptFirstC.Y + ptLastC.Y) / 2 ;
					break ;
				case LineStyle.HVHVHVH :
					aptfNew = new PointF[8] ;
					aptfNew[0].Y = ptFirstC.Y ;
					aptfNew[0].X = ptLastC.X > ptFirstC.X ? rcFirst.Left : rcFirst.Right;
					aptfNew[1].Y = aptfNew[0].Y ;
					aptfNew[1].X = Math.Max(0, aptfNew[0].X - rcFirst.Width) ;
					aptfNew[2].Y = Math.Max(0, aptfNew[1].Y - rcFirst.Height) ;
					aptfNew[2].X = aptfNew[1].X ;
					aptfNew[7].X = ptLastC.X > ptFirstC.X ? rcLast.Right : rcLast.Left ;
					aptfNew[7].Y = ptLastC.Y ;
					aptfNew[6].Y = aptfNew[7].Y ;
					aptfNew[6].X = aptfNew[7].X + rcLast.Width ;
					aptfNew[5].Y = aptfNew[6].Y + rcLast.Height ;
					aptfNew[5].X = aptfNew[6].X ;
					
					aptfNew[3].Y = aptfNew[2].Y ;
					aptfNew[3].X = (ptFirstC.X + ptLastC.X) / 2 ;
					aptfNew[4].Y = aptfNew[5].Y ;
					aptfNew[4].X = (ptFirstC.X + ptLastC.X) / 2 ;
					break ;
			}
			
			// If line.style matched none of the cases, aptfNew is still null here and the Length
			// access throws, so only the listed orthogonal styles may reach this method.
			this.aptf = new PointF[aptfNew.Length] ;
			aptfNew.CopyTo(this.aptf, 0) ;
			
		}
		
		private void UpdateLinkPoints (PointF pt, int nHandle)
		{
			// Restores right angles after handle nHandle moved to pt, for arrays longer than three
			// points. In the HV family, segment s (from point s to s+1) is horizontal when s is
			// even, and the neighbours are moved to match.
			switch (line.style)
			{
				case LineStyle.HV :
				case LineStyle.HVH :
				case LineStyle.HVHV :
				case LineStyle.HVHVH :
				case LineStyle.HVHVHV:
				case LineStyle.HVHVHVH:
					// The last segment has index Length - 2, so an even length makes it horizontal
					// in this family and the second-last point takes pt.Y; an odd length makes it
					// vertical and it takes pt.X.
					if (aptf.Length > 3)
					{
						if (nHandle == 0)	// first handle
						{
							aptf[1].Y = pt.Y ;
						}
						else if (nHandle == 1)	// second handle
						{
							aptf[1].X = pt.X ;
							aptf[2].X = pt.X ;
						}
						else if (nHandle == aptf.Length - 1) // last handle
						{
							if (aptf.Length % 2 == 0)
								aptf[aptf.Length - 2].Y = pt.Y ;
							else
								aptf[aptf.Length - 2].X = pt.X ;
						}
						else if ( nHandle == aptf.Length - 2)	// last but one handle
						{
							if (aptf.Length % 2 == 0)
							{
								aptf[aptf.Length - 3].X = pt.X ;
								aptf[aptf.Length - 2].X = pt.X ;
							}
							else
							{
								aptf[aptf.Length - 3].Y = pt.Y ;
								aptf[aptf.Length - 2].Y = pt.Y ;
							}
						}
						else	// middles handles
						{
							// A middle handle moves its own point, and for an even index it drags
							// the previous point's X (vertical segment before) and the next
							// point's Y (horizontal segment after). Example: handle 2 of five
							// points sets aptf[1].X and aptf[3].Y.
							aptf[nHandle] = pt ;
							if (nHandle % 2 == 0)
							{
								aptf[nHandle - 1].X = pt.X ;
								aptf[nHandle + 1].Y = pt.Y ;
							}
							else
							{
								aptf[nHandle - 1].Y = pt.Y ;
								aptf[nHandle + 1].X = pt.X ;
							}
						}
					}
					break ;
				case LineStyle.VH :
				case LineStyle.VHV :
				case LineStyle.VHVH :
				case LineStyle.VHVHV :
				case LineStyle.VHVHVH :
				case LineStyle.VHVHVHV :
					// The VH family starts with a vertical segment, so every X and Y assignment is
					// swapped relative to the HV branch above.
					if (aptf.Length > 3)
					{
						if (nHandle == 0)
						{
							aptf[1].X = pt.X ;
						}
						else if (nHandle == 1)
						{
							aptf[1].Y = pt.Y ;
							aptf[2].Y = pt.Y ;
						}
						else if (nHandle == aptf.Length - 1)
						{
							if (aptf.Length % 2 == 0)
								aptf[aptf.Length - 2].X = pt.X ;
							else
								aptf[aptf.Length - 2].Y = pt.Y ;
						}
						else if ( nHandle == aptf.Length - 2)
						{
							if (aptf.Length % 2 == 0)
							{
								aptf[aptf.Length - 3].Y = pt.Y ;
								aptf[aptf.Length - 2].Y = pt.Y ;
							}
							else
							{
								aptf[aptf.Length - 3].X = pt.X ;
								aptf[aptf.Length - 2].X = pt.X ;
							}
						}
						else
						{
							aptf[nHandle] = pt ;
							if (nHandle % 2 == 0)
							{
								aptf[nHandle - 1].Y = pt.Y ;
								aptf[nHandle + 1].X = pt.X ;
							}
							else
							{
								aptf[nHandle - 1].X = pt.X ;
								aptf[nHandle + 1].Y = pt.Y ;
							}
						}
					}
					break ;
			}
		}
		
		internal void UpdateDatabaseLink(PointF pt, int nHandle)
		{
			// Handles 0 to 3 match the four points of a Database link; any other index changes
			// nothing.
			switch (nHandle)
			{
				case 0 :
					float dx = aptf[1].X - aptf[0].X ;
					aptf[0] = pt ;
					aptf[1].X = aptf[0].X + dx ;
					aptf[1].Y = pt.Y ;
					break ;
				case 1 :
					aptf[1].X = pt.X ;
					break ;
				case 2 :
					aptf[2].X = pt.X ;
					break ;
				case 3 :
					// Dragging the last point carries its stub point along with the same
					// horizontal offset. Example: aptf[2] at (173,50) and aptf[3] at (200,50),
					// with aptf[3] dragged to (190,60), give aptf[2] = (163,60).
					float dx2 = aptf[2].X - aptf[3].X ;
					aptf[3] = pt ;
					aptf[2].X = aptf[3].X + dx2 ;
					aptf[2].Y = pt.Y ;
					break ;
			}
		}

		internal void UpdateVHLink(PointF pt, int nHandle)
		{
			// An end handle, index 0, 1, Length-2 or Length-1, is set directly. Moving point 1
			// also realigns point 0, and for three-point VH or HV, point 2 as well.
			if (nHandle <= 1)
			{
				aptf[nHandle] = pt ;
				if (nHandle == 1)
				{
					switch (line.style)
					{
						case LineStyle.VH:
							aptf[0].X = pt.X ;
							aptf[2].Y = pt.Y ;
							break;
						case LineStyle.VHV:
						case LineStyle.VHVH:
						case LineStyle.VHVHV:
						case LineStyle.VHVHVH:
						case LineStyle.VHVHVHV:
							aptf[0].X = pt.X ;
							break ;
						case LineStyle.HV:
							aptf[0].Y = pt.Y ;
							aptf[2].X = pt.X ;
							break ;
						case LineStyle.HVH:
						case LineStyle.HVHV:
						case LineStyle.HVHVH:
						case LineStyle.HVHVHV:
						case LineStyle.HVHVHVH:
							aptf[0].Y = pt.Y ;
							break ;
					}
				}
			}
			else if (nHandle >= aptf.Length - 2)
			{
				aptf[nHandle] = pt ;
				if (nHandle == aptf.Length - 2)
				{
					switch (line.style)
					{
						case LineStyle.HV :
						case LineStyle.VHV :
						case LineStyle.HVHV :
						case LineStyle.VHVHV :
						case LineStyle.HVHVHV :
						case LineStyle.VHVHVHV :
							aptf[aptf.Length - 1].X = pt.X ;
							break ;
						case LineStyle.VH :
						case LineStyle.HVH :
						case LineStyle.VHVH :
						case LineStyle.HVHVH :
						case LineStyle.VHVHVH :
						case LineStyle.HVHVHVH :
							aptf[aptf.Length - 1].Y = pt.Y ;
							break ;
					}
				}
			}
		
			// UpdateLinkPoints then restores the remaining right angles, but only when there are
			// more than three points.
			UpdateLinkPoints(pt, nHandle) ;
		}

		internal void InitPoints()
		{
			// Self-loops and Database links get four points and all other styles two, which serve
			// as the end tips that CalcLinkTips computes.
			if (Reflexive ||	line.style == LineStyle.Database)
				aptf = new PointF[4] ;
			else
				aptf = new PointF[2] ;

			if (!Reflexive)
			{
				CalcLinkTips(true, true) ;
				
				// A Bezier link turns its two tips into four points by adding control points
				// around the midpoint. Example: pt0 (0,0) and pt3 (100,0) give r = 100, pt1
				// (30,-20) and pt2 (70,20).
				if (line.style == LineStyle.Bezier)
				{
					PointF pt0 = aptf[0] ;
					PointF pt3 = aptf[1] ;
					PointF pt1 = new PointF();
					PointF pt2 = new PointF();
					
					float dx = pt3.X - pt0.X;
					float dy = pt3.Y - pt0.Y;
					float r = (float) Math.Sqrt(dx * dx + dy * dy);
					pt1.X = pt0.X + dx/2 - r/5;
					pt1.Y = pt0.Y + dy/2 - r/5;
					pt2.X = pt0.X + dx/2 + r/5;
					pt2.Y = pt0.Y + dy/2 + r/5;
					
					aptf = new PointF[] {pt0, pt1, pt2, pt3};
				}
				// Database links overwrite the four points: each end sits at the middle of a
				// vertical node side and gets a horizontal stub 27 units outward, clamped at 0.
				if (line.style == LineStyle.Database)
				{
					RectangleF rcFirst = org.rc ;
					RectangleF rcLast = dst.rc ;
					// The origin leaves its right side when its centre lies left of the
					// destination's centre; otherwise the sides swap.
					if (rcFirst.Left + rcFirst.Width / 2 < rcLast.Left + rcLast.Width / 2)
					{
						aptf[0].X = rcFirst.Left + rcFirst.Width ;
						aptf[0].Y = rcFirst.Top + rcFirst.Height / 2 ;
						
						aptf[3].X = rcLast.Left ;
						aptf[3].Y = rcLast.Top + rcLast.Height / 2 ;
						
						aptf[1].X = Math.Max(aptf[0].X + 27 ,0) ;
						aptf[1].Y = aptf[0].Y ;
						
						aptf[2].X = Math.Max(aptf[3].X - 27, 0) ;
						aptf[2].Y = aptf[3].Y ;
					}
					else
					{
						aptf[0].X = rcFirst.Left ;
						aptf[0].Y = rcFirst.Top + rcFirst.Height / 2 ;
						
						aptf[3].X = rcLast.Left + rcLast.Width ;
						aptf[3].Y = rcLast.Top + rcLast.Height / 2 ;
						
						aptf[1].X =  Math.Max(aptf[0].X - 27, 0) ;
						aptf[1].Y = aptf[0].Y ;
						
						aptf[2].X =  Math.Max(aptf[3].X + 27, 0) ;
						aptf[2].Y = aptf[3].Y ;
					}
				}
			}
			else
			{
				// Self-loop example: rc (100,100,40,20) gives centre (120,110), aptf[1] (160,90)
				// and aptf[2] (120,80); aptf[3] starts at the centre again.
				RectangleF rc = org.rc;
				aptf[0] = AddFlow.CenterPoint(rc) ;
				aptf[1].X = rc.Right + rc.Width / 2 ;
				aptf[2].X = rc.Left + rc.Width / 2;
				// The loop goes above the node when a full node height fits above it at
				// non-negative y, and below it otherwise.
				if (rc.Top - rc.Height >= 0)
				{
					aptf[1].Y = rc.Top - rc.Height / 2;
					aptf[2].Y = rc.Top - rc.Height;
				}
				else
				{
					aptf[1].Y = rc.Bottom + rc.Height / 2;
					aptf[2].Y = rc.Bottom + rc.Height;
				}
				aptf[3] = aptf[0];
				
				// The two calls first move the origin tip and then the destination tip onto the
				// node outline, each aimed at its own neighbouring point of the loop.
				CalcLinkTips(true, false) ;
				CalcLinkTips(false, true) ;
			}
		}

		internal void ChangePoint (int idx, PointF pt)
		{
			// The point is always stored, but right angles are restored only for HV styles; other
			// styles keep the point exactly as given.
			aptf[idx] = pt ;

			// End handles adjust their neighbours only when the matching adjust flag allows the
			// end to move; otherwise the change is treated as a middle handle.
			if (line.HVStyle)
			{
				if (idx <= 1 && adjustOrg)
				{
					// first handle
					if (idx == 1)
					{
						switch (line.style)
						{
							case LineStyle.VH:
								aptf[0].X = pt.X ;
								if (adjustDst)
									aptf[2].Y = pt.Y ;
								break;
							case LineStyle.VHV:
							case LineStyle.VHVH:
							case LineStyle.VHVHV:
							case LineStyle.VHVHVH:
							case LineStyle.VHVHVHV:
								aptf[0].X = pt.X ;
								break ;
							case LineStyle.HV:
								aptf[0].Y = pt.Y ;
								if (adjustDst)
									aptf[2].X = pt.X ;
								break ;
							case LineStyle.HVH:
							case LineStyle.HVHV:
							case LineStyle.HVHVH:
							case LineStyle.HVHVHV:
							case LineStyle.HVHVHVH:
								aptf[0].Y = pt.Y ;
								break ;
						}
					}
					FixHVLinkPoints();
				}
				else if (idx >= aptf.Length - 2 && adjustDst)
				{
					// last handle
					if (idx == aptf.Length - 2)
					{
						switch (line.style)
						{
							case LineStyle.HV :
							case LineStyle.VHV :
							case LineStyle.HVHV :
							case LineStyle.VHVHV :
							case LineStyle.HVHVHV :
							case LineStyle.VHVHVHV :
								aptf[aptf.Length - 1].X = pt.X ;
								break ;
							case LineStyle.VH :
							case LineStyle.HVH :
							case LineStyle.VHVH :
							case LineStyle.HVHVH :
							case LineStyle.VHVHVH :
							case LineStyle.HVHVHVH :
								aptf[aptf.Length - 1].Y = pt.Y ;
								break ;
						}
					}
					FixHVLinkPoints();
				}
				else
				{
					// middles handles
					FixHVLinkPoints();
				}
				
				// UpdateLinkPoints runs last, after FixHVLinkPoints has realigned the points next
				// to the ends.
				UpdateLinkPoints(pt, idx) ;
			}
		}

		internal void FixHVLinkPoints()
		{
			// A fixed end is represented by its node's centre, an adjustable one by its stored
			// point, so the first and last segments stay axis-aligned toward whichever applies.
			PointF ppt1 = adjustOrg ? aptf[0] : AddFlow.CenterPoint(org.rc);
			PointF ppt2 = adjustDst ? aptf[aptf.Length - 1] : AddFlow.CenterPoint(dst.rc);
			switch (line.style)
			{
				case LineStyle.HV :
				case LineStyle.HVH :
				case LineStyle.HVHV :
				case LineStyle.HVHVH :
				case LineStyle.HVHVHV :
				case LineStyle.HVHVHVH :
					// For the HV family, point 1 shares the start's Y. The point before the end
					// takes the end's Y when the last segment is horizontal (even length) and its
					// X otherwise.
					aptf[1].Y = ppt1.Y ;
					if (aptf.Length % 2 == 0)
						aptf[aptf.Length - 2].Y = ppt2.Y ;
					else
						aptf[aptf.Length - 2].X = ppt2.X ;
					break ;
				case LineStyle.VH :
				case LineStyle.VHV :
				case LineStyle.VHVH :
				case LineStyle.VHVHV :
				case LineStyle.VHVHVH :
				case LineStyle.VHVHVHV :
					aptf[1].X = ppt1.X ;
					if (aptf.Length % 2 == 0)
						aptf[aptf.Length - 2].X = ppt2.X ;
					else
						aptf[aptf.Length - 2].Y = ppt2.Y ;
					break ;
			}
		}

		internal void FixDatabaseLinkPoints()
		{
			// Database stubs are horizontal, so each stub point just copies the Y of its end
			// point, or of the node centre for a fixed end.
			PointF ppt1 = adjustOrg ? aptf[0] : AddFlow.CenterPoint(org.rc);
			PointF ppt2 = adjustDst ? aptf[3] : AddFlow.CenterPoint(dst.rc);

			aptf[1].Y = ppt1.Y ;
			aptf[2].Y = ppt2.Y ;
		}

		internal void CalcRect()
		{
			RectangleF rcT, rcSegT ;
			// Bounds come from the sampled curve for Beziers and splines, and from the points
			// themselves otherwise; a two-point spline falls through to the point branch.
			if (line.style == LineStyle.Bezier)
			{
				PointF [] aptfBezier = new PointF [NbPtBezierHit] ;
				int n = 0 ;
				for (float t=0; t<1; t=t+0.1f)
				{
					aptfBezier[n].X = (int) ((1 - t) * (1 - t) * (1 - t) * aptf[0].X +
						3 * t * (1 - t) * (1 - t) * aptf[1].X + 3 * t * t * (1 - t) * aptf[2].X
						+ t * t * t * aptf[3].X) ;
					aptfBezier[n].Y = (int) ((1 - t) * (1 - t) * (1 - t) * aptf[0].Y +
						3 * t * (1 - t) * (1 - t) * aptf[1].Y + 3 * t * t * (1 - t) * aptf[2].Y
						+ t * t * t * aptf[3].Y) ;
					n++ ;
				}
				aptfBezier[n] = aptf[3];
				rcT = AddFlow.Rect(aptfBezier[0], aptfBezier[0]) ;
				for (int i = 1; i < NbPtBezierHit; i++)
				{
					rcT = RectangleF.FromLTRB(
						(float) Math.Min(rcT.Left, aptfBezier[i].X),
						(float) Math.Min(rcT.Top, aptfBezier[i].Y),
						(float) Math.Max(rcT.Right, aptfBezier[i].X),
						(float) Math.Max(rcT.Bottom, aptfBezier[i].Y)
						) ;
				}
			}
			else if (line.style == LineStyle.Spline && aptf.Length > 2)
			{
				// CanonicalSpline writes 10 samples per segment, so n points need 10 * (n - 1)
				// slots.
				PointF [] aptfSpline = new PointF[10 * (aptf.Length - 1)];
				CanonicalSpline (aptfSpline) ;
				rcT = AddFlow.Rect(aptfSpline[0], aptfSpline[0]) ;
				for (int i = 1; i < aptfSpline.Length; i++)
				{
					rcT = RectangleF.FromLTRB(
						(float) Math.Min(rcT.Left, aptfSpline[i].X),
						(float) Math.Min(rcT.Top, aptfSpline[i].Y),
						(float) Math.Max(rcT.Right, aptfSpline[i].X),
						(float) Math.Max(rcT.Bottom, aptfSpline[i].Y)
						) ;
				}
			}
			else
			{
				rcT = AddFlow.Rect(aptf[0], aptf[0]) ;
				for (int i = 1; i < aptf.Length; i++)
				{
					rcT = RectangleF.FromLTRB(
						(float) Math.Min(rcT.Left, aptf[i].X),
						(float) Math.Min(rcT.Top, aptf[i].Y),
						(float) Math.Max(rcT.Right, aptf[i].X),
						(float) Math.Max(rcT.Bottom, aptf[i].Y)
						) ;
				}
			}
			// rcSeg gets only the pen width, while rc gets pen width + af.linkWidthWorld + 2.
			// Example: width 2 and linkWidthWorld 4 inflate rcSeg by 2 and rc by 8 on each side.
			rcSegT = rcT ;

			Graphics grfx = af.CreateGraphics() ;
			af.CoordinatesDeviceToWorld(grfx) ;
			// A Graphics is created only to convert one device pixel for zero-width pens and to
			// measure the text; it is disposed below.
			float f = drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(grfx, 1) : drawWidth ;
			rcSegT.Inflate (f, f) ;

			f = f + af.linkWidthWorld + 2 ;
			
			rcT.Inflate (f, f) ;
			string strText = Text ;
			if (strText != null && strText.Length > 0)
			{
				PointF ptCenter = GetTextPosition() ;
				SizeF sz = grfx.MeasureString(strText, font) ;
				float w = sz.Width ;
				float h = sz.Height ;
				RectangleF rcText = RectangleF.Empty ;
				// Oriented text may be drawn at any angle, so a square whose half-side is the text
				// diagonal is reserved: 40 by 10 gives r of about 41.2.
				if (orientedText)
				{
					float r = (float) Math.Sqrt(w*w+h*h) ;
					rcText = RectangleF.FromLTRB(ptCenter.X - r, ptCenter.Y-r,ptCenter.X+r, ptCenter.Y+r) ;
				}
				else
				{
					// The non-rotated box matches Draw: centred on the anchor when opaque, hanging
					// below it when transparent.
					if (backMode == BackMode.Opaque)
						rcText = RectangleF.FromLTRB(ptCenter.X - w/2, ptCenter.Y-h/2,ptCenter.X+w/2, ptCenter.Y+h/2) ;
					else
						rcText = RectangleF.FromLTRB(ptCenter.X - w/2, ptCenter.Y,ptCenter.X+w/2, ptCenter.Y+h) ;
				}

				rcT = RectangleF.FromLTRB(
					(float) Math.Min(rcT.Left, rcText.Left),
					(float) Math.Min(rcT.Top, rcText.Top),
					(float) Math.Max(rcT.Right, rcText.Right),
					(float) Math.Max(rcT.Bottom, rcText.Bottom)
					) ;
				rcSegT = RectangleF.FromLTRB(
					(float) Math.Min(rcSegT.Left, rcText.Left),
					(float) Math.Min(rcSegT.Top, rcText.Top),
					(float) Math.Max(rcSegT.Right, rcText.Right),
					(float) Math.Max(rcSegT.Bottom, rcText.Bottom)
					) ;
			}
			
			grfx.Dispose() ;

			rc = rcT ;
			rcSeg = rcSegT ;
		}

		private void CanonicalSpline (PointF [] aptf)
		{
			// The ends get phantom neighbours by repeating the first and last points. Three points
			// produce two segments, written at offsets 0 and 10.
			if (this.aptf.Length == 3)
			{
				CanonicalSegment (aptf, 0, this.aptf[0], this.aptf[0], this.aptf[1], this.aptf[2]) ;
				CanonicalSegment (aptf, 10, this.aptf[0], this.aptf[1], this.aptf[2], this.aptf[2]) ;
			}
			else
			{
				CanonicalSegment (aptf, 0, this.aptf[0], this.aptf[0], this.aptf[1], this.aptf[2]) ;
				// Interior segments k go to offset (k+1) * 10 and the final one to (n-2) * 10,
				// filling exactly 10 * (n - 1) samples.
				for (int k=0; k<this.aptf.Length - 3 ; k++)
					CanonicalSegment (aptf, (k+1) * 10, this.aptf[k], this.aptf[k+1],
						this.aptf[k+2], this.aptf[k+3]) ;
				CanonicalSegment (aptf, (this.aptf.Length - 2) * 10, this.aptf[this.aptf.Length - 3], this.aptf[this.aptf.Length  - 2],
					this.aptf[this.aptf.Length - 1], this.aptf[this.aptf.Length -1]) ;
			}
		}

		private void CanonicalSegment (PointF [] apt, int start, PointF pt0, PointF pt1,
			PointF pt2, PointF pt3)
		{
			float tension = 0.5f ;
			
			// Cubic Hermite segment from pt1 to pt2 with tangents c and d, expanded to a t³ + b t²
			// + e t + f. At t = 0 it gives pt1, and at t = 1 the terms sum to pt2.
			float cx = tension * (pt2.X - pt0.X) ;
			float cy = tension * (pt2.Y - pt0.Y) ;		
			float dx = tension * (pt3.X - pt1.X) ;
			float dy = tension * (pt3.Y - pt1.Y);
			
			float ax = cx + dx + 2 * pt1.X - 2 * pt2.X ;
			float ay = cy + dy + 2 * pt1.Y - 2 * pt2.Y ;
			float bx = -2 * cx - dx - 3 * pt1.X + 3 * pt2.X ;
			float by = -2 * cy - dy - 3 * pt1.Y + 3 * pt2.Y ;
			float ex = cx ;
			float ey = cy ;
			float fx = pt1.X ;
			float fy = pt1.Y ;
			
			for (int i=0; i<10; i++)
			{
				// t = i / 9 makes sample 0 the segment start and sample 9 its end; coordinates are
				// truncated to whole numbers.
				float t = i / 9f ;
				apt[i+start].X = (int) (ax * t * t * t + bx * t * t + ex * t + fx) ;
				apt[i+start].Y = (int) (ay * t * t * t + by * t * t + ey * t + fy) ;
			}
		}

		private float GetDistance (PointF [] apt, int nbPt, PointF pt, float linkWidth)
		{
			// Returns positive infinity when fewer than two points exist or every segment is
			// filtered out, which makes HitTest report a miss.
			float dist = float.PositiveInfinity ;

			for (int i = 0, end = nbPt - 1 ; i < end ; i ++)
			{
				// The first and last segments count only when the point lies within their extent,
				// so a click beyond a link's end is not matched to the end segment. Example: a
				// first segment (0,0)-(50,0) ignores the point (60,1).
				if (i == 0 || i == nbPt - 2)
				{
					if (apt[i].X == apt[i+1].X)
					{
						// vertical segment
						if (pt.Y < Math.Min(apt[i].Y, apt[i+1].Y)) continue ;
						if (pt.Y > Math.Max(apt[i].Y, apt[i+1].Y)) continue ;
					}
					else if (apt[i].Y == apt[i+1].Y)
					{
						// horizontal segment
						if (pt.X < Math.Min(apt[i].X, apt[i+1].X)) continue ;
						if (pt.X > Math.Max(apt[i].X, apt[i+1].X)) continue ;
					}
					else
					{
						RectangleF rcSeg = AddFlow.Rect(apt[i], apt[i+1]);
						rcSeg.Inflate(linkWidth / 2f, linkWidth / 2f) ;
						if (!rcSeg.Contains(pt))
							continue ;
					}
				}
				// Interior segments are always measured; the smallest distance over all accepted
				// segments is returned.
				dist = Math.Min (dist, AddFlow.GetSegDist(apt[i], apt[i+1], pt));
			}
			return dist ;
		}

		/// <summary>
		/// The nine cells of a 3-by-3 grid around a node rectangle, as returned by GetStretchPos.
		/// </summary>
		private enum StretchPos
		{
			MidMid,
			MidTop,
			RightTop,
			RightMid,
			RightBottom,
			MidBottom,
			LeftBottom,
			LeftMid,
			LeftTop
		} ;

		private enum StretchDir
		{
			North,
			East,
			South,
			West
		}
		
		private StretchPos GetStretchPos (PointF point, RectangleF rc)
		{
			// Edges count as inside the middle band. Example: rc (0,0,100,50) and point (120,-10)
			// give RightTop, while (100,25) gives MidMid.
			StretchPos ret = StretchPos.MidMid ;

			if (point.Y < rc.Top)
			{
				if (point.X < rc.Left)
					ret = StretchPos.LeftTop ;
				else if (point.X >= rc.Left && point.X <= rc.Right)
					ret = StretchPos.MidTop ;
				else if (point.X > rc.Right)
					ret = StretchPos.RightTop ;
			}
			else if (point.Y >= rc.Top && point.Y <= rc.Bottom)
			{
				if (point.X < rc.Left)
					ret = StretchPos.LeftMid ;
				else if (point.X >= rc.Left && point.X <= rc.Right)
					ret = StretchPos.MidMid ;
				else if (point.X > rc.Right)
					ret = StretchPos.RightMid ;
			}
			else if (point.Y > rc.Bottom)
			{
				if (point.X < rc.Left)
					ret = StretchPos.LeftBottom ;
				else if (point.X >= rc.Left && point.X <= rc.Right)
					ret = StretchPos.MidBottom ;
				else if (point.X > rc.Right)
					ret = StretchPos.RightBottom ;
			}
			return ret ;
		}

		internal void UpdateDynaLink(PointF point, int nHandle)
		{
			// Rebuilds an orthogonal route while an end handle is dragged. The end directions are
			// taken from aptf2, the plane is mirrored so dst lies right of and below org, and the
			// grid cell of the dragged point relative to its node picks the new point count n and
			// corner positions. The result is then mirrored back into aptf and line.style.
			PointF pt1 = new PointF() ;
			RectangleF rcShape = new RectangleF() ;
			StretchPos spos ;
			int n ;	// number of points in the updated shape
			
			n = aptf.Length ;
			RectangleF rcI = org.rc ;
			RectangleF rcJ = dst.rc ;
			
			// Lower-case names are the left or top edges and upper-case names the right or bottom
			// edges; the names ending in 2 are the centres.
			float ix = rcI.Left ;
			float iX = rcI.Right ;
			float iy = rcI.Top ;
			float iY = rcI.Bottom ;
			float jx = rcJ.Left ;
			float jX = rcJ.Right ;
			float jy = rcJ.Top ;
			float jY = rcJ.Bottom ;
			
			float ix2 = (ix+iX)/2 ;
			float iy2 = (iy+iY)/2 ;
			float jx2 = (jx+jX)/2 ;
			float jy2 = (jy+jY)/2 ;
			
			StretchDir stA, stB ;

			// stA is the direction the first segment leaves the origin; an equal X means vertical,
			// and a decreasing Y means North.
			if (aptf2[0].X == aptf2[1].X)
				stA = (aptf2[0].Y > aptf2[1].Y) ? StretchDir.North : StretchDir.South;
			else
				stA = (aptf2[0].X < aptf2[1].X) ? StretchDir.East : StretchDir.West;
			// stB is the direction from the last point back toward the previous one: a last point
			// lower than its neighbour gives North.
			if (aptf2[aptf2.Length - 1].X == aptf2[aptf2.Length - 2].X)
				stB = (aptf2[aptf2.Length - 1].Y > aptf2[aptf2.Length - 2].Y) ? 
					StretchDir.North : StretchDir.South;
			else
				stB = (aptf2[aptf2.Length - 1].X < aptf2[aptf2.Length - 2].X) ? 
					StretchDir.East : StretchDir.West ;
			
			// Example: org centre (100,100) and dst centre (40,160) make jx2 < ix2 only, so
			// aVariant is 2 and every X is negated below and again at the end.
			int aVariant ;	// 0 : aucun miroir
							// 1 : miroir horizontal et vertical
							// 2 : miroir vertical
							// 3 : miroir horizontal
			
			if (jx2 < ix2 && jy2 < iy2)
				aVariant = 1 ;
			else if (jx2 < ix2)
				aVariant = 2 ;
			else if (jy2 < iy2)
				aVariant = 3 ;
			else
				aVariant = 0 ;
			
			// Slots beyond aptf.Length start at zero, and the cases below can write up to six of
			// these slots.
			PointF[] aptfLocal = new PointF[NbPtDyn] ;	
			aptf.CopyTo(aptfLocal, 0) ;
			
			// changing orientation to take into account variants
			// wrt geometry symmetry
			if (jx2 < ix2)	// vertical axe
			{
				// Negating X mirrors the plane, after which left and right are swapped so that ix
				// <= iX and jx <= jX hold again.
				ix = -ix ;
				iX = -iX ;
				jx = -jx ;
				jX = -jX ;
				ix2 = -ix2 ;
				jx2 = -jx2 ;
				point.X = -point.X ;
				
				float t = ix ;		ix = iX ;	iX = t ;
				t = jx ;		jx = jX ;	jX = t ;
				
				for(int i=0; i<NbPtDyn; i++)
					aptfLocal[i].X = - aptfLocal[i].X ;
			}
			if (jy2 < iy2)
			{
				iy = -iy ;
				iY = -iY ;
				jy = -jy ;
				jY = -jY ;
				iy2 = -iy2 ;
				jy2 = -jy2 ;
				point.Y = -point.Y ;
				
				float t = iy ;	iy = iY ;	iY = t ;
				t = jy ;	jy = jY ;	jY = t ;
				
				for(int i=0; i<NbPtDyn; i++)
					aptfLocal[i].Y = - aptfLocal[i].Y ;
			}
			
			// reverse the points according to the ncessary symmetry
			if (nHandle <= 1)
			{
				// reverse new points
				for (int i=0; i<n / 2 ; i++)
				{
					// For an origin drag the points are reversed so the origin end becomes the
					// tail, letting each case write slots n-4 to n-1 the same way as for the
					// destination.
					pt1 = aptfLocal [i] ;
					aptfLocal [i] = aptfLocal [n - i - 1] ;
					aptfLocal [n - i - 1] = pt1 ;
				}
				
				// The dragged point is classified against the origin rectangle in the mirrored
				// coordinates.
				rcShape = RectangleF.FromLTRB(ix, iy, iX, iY);
				spos = GetStretchPos (point, rcShape);

				switch (spos)
				{
					// For a corner cell the new count depends on whether the far end leaves
					// horizontally or vertically, and the last four slots form a detour around the
					// node corner, ending at the middle of a side.
					case StretchPos.LeftTop :
						if (stA == StretchDir.East || stA == StretchDir.West)
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = ix2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = ix2 ;
							aptfLocal[n-1].Y = iy ;
						}
						else
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = iy2 ;
							aptfLocal[n-1].X = ix ;
							aptfLocal[n-1].Y = iy2 ;
						}
						break ;
					case StretchPos.RightTop :
						if (stA == StretchDir.East || stA == StretchDir.West)
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = ix2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = ix2 ;
							aptfLocal[n-1].Y = iy ;
						}
						else
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = iy2 ;
							aptfLocal[n-1].X = iX ;
							aptfLocal[n-1].Y = iy2 ;
						}
						break ;
					// Straight above the node the route can end in a single vertical segment, so
					// the count can drop to 4 when stB is North.
					case StretchPos.MidTop :
						switch (stB)
						{
							case StretchDir.North :
								n = 4 ;
								break ;
							case StretchDir.East :
								n = 5 ;
								break ;
							case StretchDir.South :
								n = 6 ;
								break ;
							case StretchDir.West :
								n = 5 ;
								break ;
						}
						aptfLocal[n-3].Y = point.Y ;
						aptfLocal[n-2].X = adjustOrg ? point.X : ix2 ;
						aptfLocal[n-2].Y = point.Y ;
						aptfLocal[n-1].X = adjustOrg ? point.X: ix2 ;
						// With adjustOrg the end follows the pointer's X and lands on the outline
						// through InterY; otherwise it sits at the top centre of the node.
						aptfLocal[n-1].Y = adjustOrg ? InterY(point.X, org.shape, rcShape, true) : iy ;
						break ;
					case StretchPos.LeftMid :
						switch (stB)
						{
							case StretchDir.North :
								n = 5 ;
								break ;
							case StretchDir.East :
								n = 6 ;
								break ;
							case StretchDir.South :
								n = 5 ;
								break ;
							case StretchDir.West :
								n = 4 ;
								break ;
						}
						aptfLocal[n-3].X = point.X ;
						aptfLocal[n-2].X = point.X ;
						aptfLocal[n-2].Y = adjustOrg ? point.Y : iy2 ;
						aptfLocal[n-1].X = adjustOrg ? InterX(point.Y, org.shape, rcShape, true) : ix ;
						aptfLocal[n-1].Y = adjustOrg ? point.Y : iy2 ;
						break ;
					case StretchPos.RightMid :
						switch (stB)
						{
							case StretchDir.North :
								n = 5 ;
								break ;
							case StretchDir.East :
								n = 4 ;
								break ;
							case StretchDir.South :
								n = 5 ;
								break ;
							case StretchDir.West :
								n = 4 ;
								break ;
						}
						aptfLocal[n-3].X = point.X ;
						aptfLocal[n-2].X = point.X ;
						aptfLocal[n-2].Y = adjustOrg ? point.Y : iy2 ;
						aptfLocal[n-1].X = adjustOrg? InterX(point.Y, org.shape, rcShape, false) : iX ;
						aptfLocal[n-1].Y = adjustOrg ? point.Y : iy2 ;
						break ;
					case StretchPos.LeftBottom :
						if (stA == StretchDir.East || stA == StretchDir.West)
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = ix2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = ix2 ;
							aptfLocal[n-1].Y = iY ;
						}
						else
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = iy2 ;
							aptfLocal[n-1].X = ix ;
							aptfLocal[n-1].Y = iy2 ;
						}
						break ;
					case StretchPos.RightBottom :
						if (stA == StretchDir.East || stA == StretchDir.West)
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = ix2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = ix2 ;
							aptfLocal[n-1].Y = iY ;
						}
						else
						{
							switch (stB)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = iy2 ;
							aptfLocal[n-1].X = iX ;
							aptfLocal[n-1].Y = iy2 ;
						}
						break ;
					case StretchPos.MidBottom :
						switch (stB)
						{
							case StretchDir.North :
								n = 4 ;
								break ;
							case StretchDir.East :
								n = 5 ;
								break ;
							case StretchDir.South :
								n = 4 ;
								break ;
							case StretchDir.West :
								n = 5 ;
								break ;
						}
						aptfLocal[n-3].Y = point.Y ;
						aptfLocal[n-2].X = adjustOrg ? point.X : ix2 ;
						aptfLocal[n-2].Y = point.Y ;
						aptfLocal[n-1].X = adjustOrg ? point.X : ix2 ;
						aptfLocal[n-1].Y = adjustOrg ? InterY(point.X, org.shape, rcShape, false) : iY ;
						break ;
					// The pointer is over the node itself, so the points are left unchanged and n
					// keeps the current length.
					case StretchPos.MidMid :
						break ;
				}

				// reverse new points back
				for (int i=0; i<n / 2 ; i++)
				{
					// Reversing again over the new n puts the origin back at index 0 with the
					// rebuilt points first.
					pt1 = aptfLocal [i] ;
					aptfLocal [i] = aptfLocal [n - i - 1] ;
					aptfLocal [n - i - 1] = pt1 ;
				}
			}
			else if (nHandle >= aptf.Length - 2)
			{
				// For a destination drag no reversal is needed, since the destination is already
				// at the tail; the cells are matched against the dst rectangle and stA supplies
				// the count.
				rcShape = RectangleF.FromLTRB(jx, jy, jX, jY);
				spos = GetStretchPos (point, rcShape);

				switch (spos)
				{
					case StretchPos.MidMid :
						break ;
					case StretchPos.LeftTop :
						if (stB == StretchDir.East || stB == StretchDir.West)
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = jx2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = jx2 ;
							aptfLocal[n-1].Y = jy ;
						}
						else
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = jy2 ;
							aptfLocal[n-1].X = jx ;
							aptfLocal[n-1].Y = jy2 ;
						}
						break ;
					case StretchPos.RightTop :
						if (stB == StretchDir.East || stB == StretchDir.West)
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = jx2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = jx2 ;
							aptfLocal[n-1].Y = jy ;
						}
						else
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = jy2 ;
							aptfLocal[n-1].X = jX ;
							aptfLocal[n-1].Y = jy2 ;
						}
						break ;
					case StretchPos.MidTop :
						switch (stA)
						{
							case StretchDir.North :
								n = 4 ;
								break ;
							case StretchDir.East :
								n = 5 ;
								break ;
							case StretchDir.South :
								n = 4 ;
								break ;
							case StretchDir.West :
								n = 5 ;
								break ;
						}
						aptfLocal[n-3].Y = point.Y ;
						aptfLocal[n-2].X = adjustDst ? point.X : jx2 ;
						aptfLocal[n-2].Y = point.Y ;
						aptfLocal[n-1].X = adjustDst ? point.X : jx2 ;
						aptfLocal[n-1].Y = adjustDst ? InterY(point.X, dst.shape, rcShape, true) : jy ;
						break ;
					case StretchPos.LeftMid :
						switch (stA)
						{
							case StretchDir.North :
								n = 5 ;
								break ;
							case StretchDir.East :
								n = 4 ;
								break ;
							case StretchDir.South :
								n = 5 ;
								break ;
							case StretchDir.West :
								n = 4 ;
								break ;
						}
						aptfLocal[n-3].X = point.X ;
						aptfLocal[n-2].X = point.X ;
						aptfLocal[n-2].Y = adjustDst ? point.Y : jy2 ;
						aptfLocal[n-1].X = adjustDst ? InterX(point.Y, dst.shape, rcShape, true) : jx ;
						aptfLocal[n-1].Y = adjustDst ? point.Y : jy2 ;
						break ;
					case StretchPos.RightMid :
						switch (stA)
						{
							case StretchDir.North :
								n = 5 ;
								break ;
							case StretchDir.East :
								n = 4 ;
								break ;
							case StretchDir.South :
								n = 5 ;
								break ;
							case StretchDir.West :
								n = 6 ;
								break ;
						}
						aptfLocal[n-3].X = point.X ;
						aptfLocal[n-2].X = point.X ;
						aptfLocal[n-2].Y = adjustDst ? point.Y : jy2 ;
						aptfLocal[n-1].X = adjustDst ? InterX(point.Y, dst.shape, rcShape, false) : jX ;
						aptfLocal[n-1].Y = adjustDst ? point.Y : jy2 ;
						break ;
					case StretchPos.LeftBottom :
						if (stB == StretchDir.East || stB == StretchDir.West)
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = jx2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = jx2 ;
							aptfLocal[n-1].Y = jY ;
						}
						else
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = jy2 ;
							aptfLocal[n-1].X = jx ;
							aptfLocal[n-1].Y = jy2 ;
						}
						break ;
					case StretchPos.RightBottom :
						if (stB == StretchDir.East || stB == StretchDir.West)
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 6 ;
									break ;
								case StretchDir.East :
									n = 5 ;
									break ;
								case StretchDir.South :
									n = 6 ;
									break ;
								case StretchDir.West :
									n = 5 ;
									break ;
							}
							aptfLocal[n-4].X = point.X ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = jx2 ;
							aptfLocal[n-2].Y = point.Y ;
							aptfLocal[n-1].X = jx2 ;
							aptfLocal[n-1].Y = jY ;
						}
						else
						{
							switch (stA)
							{
								case StretchDir.North :
									n = 5 ;
									break ;
								case StretchDir.East :
									n = 6 ;
									break ;
								case StretchDir.South :
									n = 5 ;
									break ;
								case StretchDir.West :
									n = 6 ;
									break ;
							}
							aptfLocal[n-4].Y = point.Y ;
							aptfLocal[n-3].X = point.X ;
							aptfLocal[n-3].Y = point.Y ;
							aptfLocal[n-2].X = point.X ;
							aptfLocal[n-2].Y = jy2 ;
							aptfLocal[n-1].X = jX ;
							aptfLocal[n-1].Y = jy2 ;
						}
						break ;
					case StretchPos.MidBottom :
						switch (stA)
						{
							case StretchDir.North :
								n = 6 ;
								break ;
							case StretchDir.East :
								n = 5 ;
								break ;
							case StretchDir.South :
								n = 4 ;
								break ;
							case StretchDir.West :
								n = 5 ;
								break ;
						}
						aptfLocal[n-3].Y = point.Y ;
						aptfLocal[n-2].X = adjustDst ? point.X : jx2 ;
						aptfLocal[n-2].Y = point.Y ;
						aptfLocal[n-1].X = adjustDst ? point.X : jx2 ;
						aptfLocal[n-1].Y = adjustDst ? InterY(point.X, dst.shape, rcShape, false) : jY ;
						break ;
				}
			}
			// The new style comes from the point count and whether the first segment is
			// vertical.
			switch (n)
			{
				case 3 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHV : LineStyle.HVH;
					break ;
				case 4 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVH : LineStyle.HVHV;
					break ;
				case 5 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVHV : LineStyle.HVHVH;
					break ;
				case 6 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVHVH : LineStyle.HVHVHV;
					break ;
				case 7 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVHVHV : LineStyle.HVHVHVH;
					break ;
				case 8 :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVHVHVH : LineStyle.HVHVHVHV;
					break ;
				default :
					line.style = aptfLocal[0].X == aptfLocal[1].X ? LineStyle.VHVHVHVHV : LineStyle.HVHVHVHVH;
					break ;
			}
			
			// The mirror is undone per variant: 1 negates both axes, 2 only X, 3 only Y. Because
			// negation is its own inverse, this restores the original coordinate frame.
			aptf = new PointF[n];
			switch (aVariant)
			{
				case 0 :
					for (int i=0; i<n; i++)
						aptf[i] = aptfLocal[i] ;
					break ;
				case 1 :
					for (int i=0; i<n; i++)
					{
						aptf[i].X = - aptfLocal[i].X ;
						aptf[i].Y = - aptfLocal[i].Y ;
					}
					break ;
				case 2 :
					for (int i=0; i<n; i++)
					{
						aptf[i].X = - aptfLocal[i].X ;
						aptf[i].Y = aptfLocal[i].Y ;
					}
					break ;
				case 3 :
					for (int i=0; i<n; i++)
					{
						aptf[i].X = aptfLocal[i].X ;
						aptf[i].Y = - aptfLocal[i].Y ;
					}
					break ;
			}
		}

		private float InterX (float y, Shape shape, RectangleF rc, bool bLeft)
		{
			float x ;
			
			// a and b are the half-width and half-height; a zero height returns the requested side
			// directly, which also avoids dividing by b.
			float a = (rc.Right - rc.Left) / 2 ;
			float b = (rc.Bottom - rc.Top) / 2 ;
			if (b == 0)
			{
				if (bLeft == false)
					return rc.Right ;
				return rc.Left ;
			}
			
			PointF center = AddFlow.CenterPoint(rc) ;
			float deltaY = y - center.Y ;
			int k = bLeft ? -1 : 1 ;
			switch (shape.style)
			{
				case ShapeStyle.Connector:
				case ShapeStyle.Ellipse:
				case ShapeStyle.Or:
				case ShapeStyle.SummingJunction:
					// For elliptic shapes x = cx ± (a/b)·sqrt(|b² − dy²|). Example: rc
					// (0,0,100,50) at y = 25 gives deltaX = 50, so the left result is 0.
					float tmp = Math.Max(b * b - deltaY * deltaY,
										 deltaY * deltaY - b * b) ;
					float deltaX = a / b * (float) Math.Sqrt(tmp) ;
					x = center.X + k * deltaX ;
					break ;
				case ShapeStyle.InternalStorage :
				case ShapeStyle.PredefinedProcess :
				case ShapeStyle.Process :
				case ShapeStyle.Rectangle :
				case ShapeStyle.RectEdgeBump :
				case ShapeStyle.RectEdgeEtched :
				case ShapeStyle.RectEdgeRaised :
				case ShapeStyle.RectEdgeSunken :
					x = bLeft ? rc.Left : rc.Right ;
					break ;
				default :
					// For other shapes the flattened outline is searched with GetPolyNearestPt,
					// starting from the requested side at height y with the centre moved to that
					// height.
					PointF ptBase = new PointF(bLeft ? rc.Left : rc.Right, y) ;
					center.Y = y ;
					GraphicsPath path2 = shape.GetPathOfShape(rc) ;
					path2.Flatten() ;
					PointF [] apf2 = path2.PathPoints ;
					ptBase = AddFlow.GetPolyNearestPt(apf2, apf2.Length, ptBase, center) ;
					x = ptBase.X ;
					break ;
			}
			return x ;
		}

		private float InterY (float x, Shape shape, RectangleF rc, bool bTop)
		{
			float y ;
			
			// InterY mirrors InterX with the axes swapped: a zero width returns the top or bottom
			// edge, and an elliptic shape uses (b/a)·sqrt(|a² − dx²|).
			float a = (rc.Right - rc.Left) / 2 ;
			float b = (rc.Bottom - rc.Top) / 2 ;
			if (b == 0)
			{
				if (bTop == false)
					return rc.Bottom ;
				return rc.Top ;
			}
			
			PointF center = AddFlow.CenterPoint(rc) ;
			float deltaX = x - center.X ;
			int k = bTop ? -1 : 1 ;
			
			switch (shape.style)
			{
				case ShapeStyle.Connector:
				case ShapeStyle.Ellipse:
				case ShapeStyle.Or:
				case ShapeStyle.SummingJunction:
					float tmp = Math.Max(a * a - deltaX * deltaX,
										 deltaX * deltaX - a * a) ;
					float deltaY = b / a * (float) Math.Sqrt(tmp) ;
					y = center.Y + k * deltaY ;
					break ;
				case ShapeStyle.InternalStorage :
				case ShapeStyle.PredefinedProcess :
				case ShapeStyle.Process :
				case ShapeStyle.Rectangle :
				case ShapeStyle.RectEdgeBump :
				case ShapeStyle.RectEdgeEtched :
				case ShapeStyle.RectEdgeRaised :
				case ShapeStyle.RectEdgeSunken :
					y = bTop ? rc.Top : rc.Bottom ;
					break ;
				default :
					PointF ptBase = new PointF(x, bTop ? rc.Top : rc.Bottom) ;
					center.X = x ;
					GraphicsPath path2 = shape.GetPathOfShape(rc) ;
					path2.Flatten() ;
					PointF [] apf2 = path2.PathPoints ;
					ptBase = AddFlow.GetPolyNearestPt(apf2, apf2.Length, ptBase, center) ;
					y = ptBase.Y ;
					break ;
			}
			return y ;
		}

		internal void CalcLinkTips(bool first, bool last)
		{
			// A selected end starts from its node's centre, and an unselected end keeps its stored
			// point, which can still serve as the aim point for the other end.
			PointF ptFirst = first ? 
				AddFlow.CenterPoint(org.rc) : aptf[0] ;
			PointF ptLast = last ?
				AddFlow.CenterPoint(dst.rc) : aptf[aptf.Length - 1] ;

			if (first)
			{
				// An empty node rectangle puts the tip exactly at its centre.
				if (org.RC.IsEmpty)
				{
					aptf[0] = ptFirst ;
				}
				else
				{
					// The tip is aimed from the neighbouring point; with only two points that is
					// the other end's position, or its node's centre when last is also requested.
					PointF ptx = (aptf.Length == 2) ? ptLast : aptf[1] ;

					switch (org.shape.style)
					{
						case ShapeStyle.Connector:
						case ShapeStyle.Ellipse:
						case ShapeStyle.Or:
						case ShapeStyle.SummingJunction:
							aptf[0] = AddFlow.GetEllipseNearestPt(org.rc, ptx, ptFirst);
							break;
						default :
						{
							GraphicsPath gp = org.shape.GetPathOfShape(org.rc) ;
							gp.Flatten() ;
							PointF [] apf = gp.PathPoints ;
							aptf[0] = AddFlow.GetPolyNearestPt(apf, apf.Length, ptx, ptFirst);
							break;
						}
					}
				}
			}
			if (last)
			{
				if (dst.RC.IsEmpty)
				{
					aptf[aptf.Length - 1] = ptLast ;
				}
				else
				{
					// The destination tip is computed after the origin, but with two points it
					// aims from ptFirst, the org centre when first is set, rather than from the
					// tip that was just stored.
					PointF ptx = (aptf.Length == 2) ? ptFirst : aptf[aptf.Length - 2] ;
					switch (dst.shape.style)
					{
						case ShapeStyle.Connector:
						case ShapeStyle.Ellipse:
						case ShapeStyle.Or:
						case ShapeStyle.SummingJunction:
							aptf[aptf.Length - 1] = AddFlow.GetEllipseNearestPt(dst.rc, ptx, ptLast);
							break ;
						default :
						{
							GraphicsPath gp = dst.shape.GetPathOfShape(dst.rc) ;
							gp.Flatten() ;
							PointF [] apf = gp.PathPoints ;
							aptf[aptf.Length - 1] = AddFlow.GetPolyNearestPt(apf, apf.Length, ptx, ptLast);
							break ;
						}
					}
				}
			}
		}

		internal void Adjust (Node node)
		{
			// Right angles and Database stubs are restored before the tips move, so the tips are
			// computed against the realigned neighbours.
			if (line.HVStyle)
				FixHVLinkPoints();
			else if (line.style == LineStyle.Database)
				FixDatabaseLinkPoints();

			// Both branches make the same call; a node that is neither end leaves the tips as they
			// are but still triggers AdjustLabels.
			if (org == node)
				CalcLinkTips(!adjustOrg, !adjustDst);
			else if(dst == node)
				CalcLinkTips(!adjustOrg, !adjustDst);

			AdjustLabels();
		}

		internal void AdjustLabels()
		{
			// Children attached with AttachmentStyle.Item are centred on the midpoint of segment
			// segmentParent plus offsetParent, so segmentParent + 1 must be a valid index of aptf.
			foreach(Node node in children)
			{
				if (node.attachmentStyle == AttachmentStyle.Item)
				{
					int seg = node.segmentParent;
					SizeF offset = node.offsetParent ;
					// Example: segment (0,0)-(100,0), offset (0,-10) and a 20 by 10 node put its
					// location at (40,-15).
					PointF pt = AddFlow.MiddlePoint(aptf[seg], aptf[seg+1]);
					node.SetLocationInt(new PointF( 
						pt.X + offset.Width - node.Size.Width / 2,
						pt.Y + offset.Height - node.Size.Height / 2)) ;
				}
			}
		}

		internal void AdjustLabels2(float dx, float dy, int seg)
		{
			foreach(Node node in children)
			{
				if (node.attachmentStyle == AttachmentStyle.Item)
				{
					// This matches children on segment seg or seg + 1, the two segments that share
					// point seg + 1, and moves them by dx and dy.
					if (seg == node.segmentParent || seg == (node.segmentParent - 1))
					{
						PointF pt = node.Location;
						node.SetLocationInt(new PointF( 
							pt.X + dx,
							pt.Y + dy)) ;
					}
				}
			}
		}

		//--------------------------------------------------------------------
		internal bool HitTest(PointF pt)
		{
			PointF [] aptf2 ;
			bool bHit = false ;
			float linkWidth, dist ;
			// The cheap rc containment test runs first, and the curve sampling and distance check
			// run only for points inside it.
			RectangleF rcHit = rc ;

			dist = 0 ;
			if (rcHit.Contains(pt))
			{
				if (line.style == LineStyle.Bezier)
				{
					aptf2 = new PointF [NbPtBezierHit] ;
					int n = 0 ;
					for (float t=0; t<1; t=t+0.1f)
					{
						aptf2[n].X = (int) ((1 - t) * (1 - t) * (1 - t) * aptf[0].X +
							3 * t * (1 - t) * (1 - t) * aptf[1].X + 3 * t * t * (1 - t) * aptf[2].X
							+ t * t * t * aptf[3].X) ;
						aptf2[n].Y = (int) ((1 - t) * (1 - t) * (1 - t) * aptf[0].Y +
							3 * t * (1 - t) * (1 - t) * aptf[1].Y + 3 * t * t * (1 - t) * aptf[2].Y
							+ t * t * t * aptf[3].Y) ;
						n++ ;
					}
					aptf2[n] = aptf[3];
				}
				else if (line.style == LineStyle.Spline && aptf.Length > 2)
				{
					aptf2 = new PointF[10 * (aptf.Length - 1)];
					CanonicalSpline (aptf2) ;
				}
				else
				{
					// For polylines the local aptf2 simply refers to the field aptf; it hides the
					// aptf2 field for the rest of the method.
					aptf2 = aptf ;
				}
				
				linkWidth = 0f;
				// The tolerance is a quarter, half, twice or exactly af.linkWidthWorld, depending
				// on af.linkSelectionAreaWidth.
				switch (af.linkSelectionAreaWidth)
				{
					case LinkSelectionAreaWidth.VerySmall :
						linkWidth = af.linkWidthWorld / 4;
						break ;
					case LinkSelectionAreaWidth.Small :
						linkWidth = af.linkWidthWorld / 2 ;
						break ;
					case LinkSelectionAreaWidth.Large :
						linkWidth = 2 * af.linkWidthWorld ;
						break ;
					default :
						linkWidth = af.linkWidthWorld ;
						break ;
				}
				dist = GetDistance (aptf2, aptf2.Length, pt, linkWidth) ;
				// A hit requires a distance no larger than the tolerance, and only then is the
				// static distance field updated.
				if (dist <= linkWidth)
				{
					distance = dist ;
					bHit = true ;
				}
			}
			return bHit ;
		}
		
		internal PointF [] InsertPointInt (PointF pt, int pos)
		{
			PointF [] aptfLocal = null ;

			// Builds a new array and leaves aptf untouched; with no points yet the result holds
			// just pt.
			if (aptf == null)
			{
				aptfLocal = new PointF[1] ;
				aptfLocal[0] = pt ;
			}
			else
			{
				// pt goes right after index pos. Example: [A,B,C] with pos 1 gives [A,B,pt,C].
				aptfLocal = new PointF[aptf.Length + 1] ;
				for (int i=0; i<=pos; i++)
					aptfLocal[i] = aptf[i] ;
				aptfLocal[pos + 1] = pt ;
				for (int i=pos + 2; i<aptf.Length+1; i++)
					aptfLocal[i] = aptf[i-1];
			}
			
			return aptfLocal ;
		}

		internal PointF [] RemovePointInt (int pos)
		{
			PointF [] aptfLocal = null ;

			if (aptf == null)
				return null ;
			
			// Copies every point except index pos into a new array. Example: [A,B,C,D] with pos 2
			// gives [A,B,D].
			int newSize = aptf.Length - 1 ;
			aptfLocal = new PointF[newSize] ;
			for (int i=0; i<pos; i++)
					aptfLocal[i] = aptf[i] ;
			for (int i=pos; i<newSize; i++)
				aptfLocal[i] = aptf[i+1] ;
			return aptfLocal ;
		}
		
		private PointF GetTextPosition()
		{
			// Two points give segment 0 and five points give the segment from 1 to 2, so the link
			// needs at least two points.
			int n = aptf.Length / 2 ;
			return AddFlow.MiddlePoint(aptf[n-1], aptf[n]) ;
		}

		private int GetTextAngle()
		{
			int nAngle = 0 ;
			int n = aptf.Length / 2 ;
			float ax = aptf[n-1].X ;
			float ay = aptf[n-1].Y ;
			float bx = aptf[n].X ;
			float by = aptf[n].Y ;
			float a = bx - ax ;
			// Y is negated so angles are counter-clockwise with y pointing up.
			float b = - (by - ay);
			float l = (float) Math.Sqrt(a*a + b*b);
			if (l == 0)
			{
				nAngle = 0 ;
			}
			else
			{
				float cosinus = a / l ;
				float sinus = b / l ;
				// The degree conversion uses 3.14159 for pi, and the int cast truncates.
				nAngle = (int) (180.0 / 3.14159 * Math.Acos(cosinus)) ;
				if (sinus < 0)
					nAngle = -nAngle ;
				// Segments that point left get 180 added so the text stays along the segment but
				// reads left to right. A right-to-left horizontal segment gives 360, which Draw
				// treats as no rotation.
				if (cosinus < 0)
					nAngle += 180 ;
			}
			return nAngle ;
		}

		internal void CloneProperties(Link link)
		{
			// Style, flags, texts, tag and a copy of the point array are taken from the source;
			// org and dst are not copied.
			font = link.font ;
			drawColor = link.drawColor ;
			textColor = link.textColor ;
			dashStyle = link.dashStyle ;
			drawWidth = link.drawWidth ;
			jump = link.jump ;
			line = (Line) link.line.Clone() ;
			shadow = (Shadow) link.shadow.Clone() ;
			startCap = link.startCap ;
			endCap = link.endCap ;
			arrowDst = (Arrow) link.arrowDst.Clone() ;
			arrowOrg = (Arrow) link.arrowOrg.Clone() ;
			arrowMid = (Arrow) link.arrowMid.Clone();
			rigid = link.rigid ;
			hidden = link.hidden ;
			adjustOrg = link.adjustOrg ;
			adjustDst = link.adjustDst ;
			orientedText = link.orientedText ;
			stretchable = link.stretchable ;
			selectable = link.selectable ;
			logical = link.logical ;
			highlightChildren = link.highlightChildren ;
			removeChildren = link.removeChildren ;
			text = link.text ;
			tooltip = link.tooltip ;
			url = link.url ;
			tag = link.tag ;
			// The array is cloned, and PointF is a value type, so moving the clone's points leaves
			// the source link unchanged.
			if (link.aptf != null)
				aptf = (PointF []) link.aptf.Clone() ;
			else
				aptf = null ;
			orgIndexSerial = link.orgIndexSerial ;
			dstIndexSerial = link.dstIndexSerial ;
		}

		// @cond DEV

		//--------------------------------------------------------------------
		// modif properties
		//--------------------------------------------------------------------
		internal override void SetFontInt (Font newValue)
		{
			// The text size affects rc, so the old area is repainted, CalcRect runs with the new
			// font, and the new area is repainted.
			InvalidateItem() ;
			InvalidateHandles();
			font = newValue ;
			CalcRect() ;
			InvalidateItem() ;
			InvalidateHandles();
		}

		internal override void SetDrawWidthInt (int newValue)
		{
			// The width is stored before invalidating, and CalcRect is not called here.
			drawWidth = newValue ;
			InvalidateItem() ;
			InvalidateHandles();
		}

		internal override void SetDashStyleInt (DashStyle newValue)
		{
			dashStyle = newValue ;
			InvalidateItem() ;
			InvalidateHandles();
		}
		
		internal void SetOrgInt(Node newOrg)
		{
			// The link moves from the old origin's aLinks to the new one before the geometry is
			// recomputed.
			org.aLinks.Remove(this) ;
			org = newOrg ;
			newOrg.aLinks.Add(this) ;

			// If the change made the link connect a node to itself while it had only two points,
			// InitPoints builds the four-point loop.
			if (Reflexive && aptf.Length == 2)
				InitPoints();

			InvalidateItem() ;
			if (line.HVStyle)
				FixHVLinkPoints();
			else if (line.style == LineStyle.Database)
				FixDatabaseLinkPoints();
			CalcLinkTips(!adjustOrg, !adjustDst) ;
			CalcRect() ;
			InvalidateItem() ;
		}

		internal void SetDstInt(Node newDst)
		{
			// Mirror of SetOrgInt for the destination: aLinks bookkeeping first, then a loop if
			// needed, realignment, tips, bounds and repaint.
			dst.aLinks.Remove(this);
			dst = newDst ;
			newDst.aLinks.Add(this) ;

			if (Reflexive && aptf.Length == 2)
				InitPoints();
			InvalidateItem() ;
			if (line.HVStyle)
				FixHVLinkPoints();
			else if (line.style == LineStyle.Database)
				FixDatabaseLinkPoints();
			CalcLinkTips(!adjustOrg, !adjustDst) ;
			CalcRect() ;
			InvalidateItem() ;
		}

		internal void SetTextInt(string newValue)
		{
			// Invalidate(false) repaints the area of the old text; Invalidate(true) recomputes the
			// bounds with the new text and repaints that.
			Invalidate(false);
			text = newValue ;
			Invalidate(true);
		}

		internal void SetArrowDstInt(Arrow newValue)
		{
			// A null arrow is ignored, and the new arrow gets this link's change handlers
			// attached.
			if (newValue == null) return ;
			arrowDst = newValue ;
			arrowDst.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowDst_BeforeChange) ;
			arrowDst.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;
			InvalidateItem() ;
		}

		internal void SetArrowOrgInt(Arrow newValue)
		{
			if (newValue == null) return ;
			arrowOrg = newValue ;
			arrowOrg.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowOrg_BeforeChange) ;
			arrowOrg.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;
			InvalidateItem() ;
		}

		internal void SetArrowMidInt(Arrow newValue)
		{
			if (newValue == null) return ;
			arrowMid = newValue ;
			arrowMid.BeforeChange += new Arrow.BeforeChangeEventHandler(arrowMid_BeforeChange);
			arrowMid.AfterChange += new Arrow.AfterChangeEventHandler(arrow_AfterChange) ;
			InvalidateItem() ;
		}

		internal void SetLineInt(Line newValue)
		{
			if (newValue == null) return ;
			Invalidate(false);
			// The points are rebuilt only when the style itself changes; a new Line object with
			// the same style keeps the current points.
			bool calcRect = !(newValue.style == line.style);

			line = newValue ;
			line.BeforeChange += new Line.BeforeChangeEventHandler(line_BeforeChange);
			line.AfterChange += new Line.AfterChangeEventHandler(line_AfterChange) ;
			
			// An HV style gets a fresh route from ChangeLineStyle, and Bezier or Database links
			// get InitPoints unless they already hold exactly four points.
			if (calcRect)
			{
				if (line.HVStyle)
				{
					ChangeLineStyle();
				}
				else if (line.style == LineStyle.Bezier ||
					line.style == LineStyle.Database)
				{
					if (aptf.Length != 4)
						InitPoints() ;
				}
			}
			Invalidate(true);
		}

		internal override void SetShadowInt(Shadow newValue)
		{
			// A null shadow is ignored; otherwise the handlers are attached and the link
			// repainted, with no bounds recalculation.
			if (newValue == null) return ;
			shadow = newValue ;
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange) ;
			InvalidateItem();
		}

		internal void SetOrientedTextInt(bool newValue)
		{
			Invalidate(false);
			orientedText = newValue ;
			Invalidate(true);
		}

		internal void OnAdjustChanged()
		{
			// Realignment happens between the two invalidations, so both the old and the new shape
			// are repainted.
			Invalidate (false) ;
			if (line.HVStyle)
				FixHVLinkPoints();
			Invalidate(true) ;
		}

		internal void AddPoint (PointF pt)
		{
			// Points can be added only when the line allows new points, and only at non-negative
			// coordinates.
			if ( !line.NewPointsAllowed )
				throw new AddFlowException(Resources.ChangePointsError) ;

			if ( pt.X<0 || pt.Y<0 )
				throw new AddFlowException(Resources.OutOfAreaError) ;

			Invalidate (false) ;
			if ( af.UndoAllowed )
				af.undo.SubmitTask(new StretchLinkTask(this)) ;
			// The insert index Length - 2 places the new point just before the destination end:
			// [A,B,C] becomes [A,B,pt,C].
			aptf = InsertPointInt(pt, aptf.Length - 2) ;
			Invalidate (true) ;
			if (af.GraphRect.Contains(pt))
				af.UpdateRect() ;
		}

		internal void RemovePoint (int index)
		{
			if ( !line.NewPointsAllowed )
				throw new AddFlowException(Resources.ChangePointsError) ;

			// Only interior points, indexes 1 to Length - 2, can be removed; the end points are
			// rejected.
			if (aptf == null || index <= 0 || index >= aptf.Length - 1)
				throw new IndexOutOfRangeException () ;

			Invalidate (false) ;
			if ( af.UndoAllowed )
				af.undo.SubmitTask(new StretchLinkTask(this)) ;
			aptf = RemovePointInt(index) ;
			Invalidate (true) ;
			af.UpdateRect() ;
		}

		internal void ClearPoints ()
		{
			if ( !line.NewPointsAllowed )
				throw new AddFlowException(Resources.ChangePointsError) ;

			Invalidate (false) ;
			if ( af.UndoAllowed )
				af.undo.SubmitTask(new StretchLinkTask(this)) ;
			// The undo task is submitted before InitPoints resets the points to the default two or
			// four for the current style.
			InitPoints() ;
			CalcRect() ;
			Invalidate (true) ;
			af.UpdateRect() ;
		}

		internal int CountPoints ()
		{
			// A link without geometry reports zero points instead of throwing.
			if (aptf == null) return 0 ;
			return aptf.Length ;
		}

		internal PointF GetPoint (int index)
		{
			if (aptf == null || index < 0 || index > aptf.Length - 1)
				throw new IndexOutOfRangeException () ;
			return aptf[index] ;
		}

		internal void SetPoint (PointF pt, int index)
		{
			if (aptf == null || index < 0 || index > aptf.Length - 1)
				throw new IndexOutOfRangeException () ;
			// An end point can be set only when its adjust flag is on; interior indexes are always
			// accepted.
			if (index == 0 && adjustOrg == false)
				throw new AddFlowException (Resources.AdjustOriginPointError) ;
			if (index == aptf.Length - 1 && adjustDst == false)
				throw new AddFlowException (Resources.AdjustDestinationPointError) ;

			// The undo task is submitted before the point changes, then the old and new areas are
			// invalidated around the assignment.
			if ( af.UndoAllowed ) af.undo.SubmitTask(new LinkPointTask(this, index)) ;
			Invalidate (false) ;
			aptf[index] = pt ;
			Invalidate (true) ;
			if (af.GraphRect.Contains(aptf[index]))
				af.UpdateRect() ;
		}

		//--------------------------------------------------------------------
		// events of the sub-objects
		//--------------------------------------------------------------------
		private void shadow_BeforeChange(object sender, EventArgs e)
		{
			// Unlike the other handlers, this one tests af.undo.CanUndoRedo and af.undo.SkipUndo
			// rather than af.UndoAllowed; all handlers do nothing while af is null.
			if (af != null && af.undo.CanUndoRedo && !af.undo.SkipUndo)
				af.undo.SubmitTask(new ItemShadowTask(this)) ;
		}

		private void shadow_AfterChange(object sender, EventArgs e)
		{
			if (af != null)
			{
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		private void line_BeforeChange(object sender, EventArgs e)
		{
			if (af != null)
			{
				// The old area is invalidated before the line changes, so a shape that moves away
				// is cleared.
				if (af.UndoAllowed)
					af.undo.SubmitTask(new LinkLineTask(this)) ;
				Invalidate(false) ;
			}
		}

		private void line_AfterChange(object sender, EventArgs e)
		{
			if (af != null)
			{
				// After any change to the Line object, an HV style gets its route rebuilt and
				// Bezier or Database links get exactly four points, even if the style did not
				// change.
				if (line.HVStyle)
				{
					ChangeLineStyle() ;
				}
				else if (line.style == LineStyle.Bezier ||
					line.style == LineStyle.Database)
				{
					if (aptf.Length != 4)
						InitPoints() ;
				}
				Invalidate(true) ;
				af.IncrementChangedFlag(1) ;
			}
		}

		private void arrowOrg_BeforeChange(object sender, EventArgs e)
		{
			if (af != null && af.UndoAllowed)
				af.undo.SubmitTask(new LinkArrowOrgTask(this)) ;
		}

		private void arrowDst_BeforeChange(object sender, EventArgs e)
		{
			if (af != null && af.UndoAllowed)
				af.undo.SubmitTask(new LinkArrowDstTask(this)) ;
		}

		private void arrowMid_BeforeChange(object sender, EventArgs e)
		{
			if (af != null && af.UndoAllowed)
				af.undo.SubmitTask(new LinkArrowMidTask(this)) ;
		}

		private void arrow_AfterChange(object sender, EventArgs e)
		{
			// Arrows do not move points, so a repaint and the change count are enough.
			if (af != null)
			{
				InvalidateItem() ;
				af.IncrementChangedFlag(1) ;
			}
		}

		// @endcond

		/// <summary>
		/// Collection of the points of a link.
		/// </summary>
		public class LinkPointsCollection : ICollection
		{
			/// <summary>
			/// A thin view over the owning link: Count, the indexer, Add, Remove and Clear go
			/// through the link's methods with their checks and undo. GetEnumerator, CopyTo,
			/// IsSynchronized and SyncRoot read aptf directly.
			/// </summary>
			private Link link ;
			private LinkPointsCollection()
			{
			}
			
			internal LinkPointsCollection (Link link)
			{
				this.link = link ;
			}
			
			/// <summary>The IList method IsFixedSize.</summary>
			public bool IsFixedSize
			{
				get{
					return false ;
				}
			}
			
			/// <summary>The IList method IsReadOnly.</summary>
			public bool IsReadOnly
			{
				get{
					return false ;
				}
			}

			/// <summary>The ICollectionEnumarable method GetEnumerator.</summary>
			public IEnumerator GetEnumerator ()
			{
				// The enumerator comes straight from aptf, which is null before any points exist.
				return link.aptf.GetEnumerator() ;
			}

			/// <summary>The ICollection method IsSynchronized.</summary>
			public bool IsSynchronized
			{
				get{
					return link.aptf.IsSynchronized ;
				}
			}
			
			/// <summary>The IList method SyncRoot.</summary>
			public object SyncRoot
			{
				get{
					return link.aptf.SyncRoot;
				}
			}
			
			/// <summary>The IList method copyto.</summary>
			public void CopyTo(Array array,int arrayIndex)
			{
				link.aptf.CopyTo(array, arrayIndex) ;
			}

			/// <summary>
			/// Adds a point to the current links' collection.
			/// </summary>
			/// <param name="pt"></param>
			public void Add(PointF pt)
			{
				// Forwards to AddPoint, which inserts the point just before the destination end
				// rather than appending it at the end.
				link.AddPoint (pt) ;
			}
			
			/// <summary>
			/// Removes the point at the specified index in the current collection.
			/// </summary>
			/// <param name="index"></param>
			public void Remove(int index)
			{
				link.RemovePoint (index) ;
			}
			
			/// <summary>
			/// Returns the number of points in the collection.
			/// </summary>
			public int Count
			{
				get
				{
					return link.CountPoints() ;
				}
			}
			
			/// <summary>
			/// Returns/sets the point at the specified index.
			/// </summary>
			public PointF this[int index]
			{
				get
				{
					return link.GetPoint (index) ;
				}
				set
				{
					// Forwards to SetPoint, which rejects fixed end points and submits an undo
					// task.
					link.SetPoint (value, index) ;
				}
			}
			
			/// <summary>
			/// Removes all points from the collection except origin and end points.
			/// </summary>
			public void Clear()
			{
				link.ClearPoints() ;
			}
		}

	}
}
