/*
 * Describes the head drawn at a link's end as a style, a size, an opening angle and a fill flag,
 * and builds it as a GraphicsPath. GetPathInt picks the geometry by style, asking GetArrowPoints
 * for tip and barb points and GetCircleRect for circle bounds. Both first pull the tip back toward
 * the link by an amount derived from the pen width, and GetAdjustedLastPoint repeats that pull for
 * tracker placement. The public properties raise BeforeChange and AfterChange around each real
 * change. ToString and the string constructor share one text form used by ArrowConverter, while
 * WriteXml and ReadXml store the four values as attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime;
using System.Windows.Forms;
using Norritia.Flow.Properties;

namespace Norritia.Flow
{
	//========
	// Arrow
	//========
	/// <summary>
	/// Define an arrow shape for the link heads
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ArrowConverter))]
	public class Arrow : ICloneable, System.Xml.Serialization.IXmlSerializable
	{	//====================================================
		// Size of a medium sized arrow
		//====================================================
		static float unit = SystemInformation.IconSize.Width /4;
		// The medium size arrow is:
		//    Half width in respect to the vertical axe
		//    Hypotenuse long
		// The average size of an icon is 32
		//====================================================
		internal static float sizeArr = (float)Math.Sqrt(unit*unit+unit*unit);
  
		//======= 
		// ARROW
		//======= 
		private const float COS_15 = 0.966f;
		/// <summary>
		/// With COS_15 these are the sines and cosines of the head's half-opening angle, rounded to
		/// three places. GetArrowPoints uses both; GetAdjustedLastPoint uses only the sines.
		/// </summary>
		private const float SIN_15 = 0.259f;
		private const float COS_45 = 0.707f;
		private const float SIN_45 = 0.707f;
		private const float COS_30 = 0.866f;
		private const float SIN_30 = 0.5f;
		                                                    
		// link head style
		internal ArrowStyle style;
		/// <summary>
		/// GetPathInt casts this enum to int, so its integer value v scales the head to
		/// (v+1)*sizeArr/2.
		/// </summary>
		internal ArrowSize size;
		internal ArrowAngle angle;
		internal bool filled;

		internal delegate void BeforeChangeEventHandler(object sender, EventArgs e);
		internal delegate void AfterChangeEventHandler(object sender, EventArgs e);

		/// <summary>
		/// The attribute applies to the compiler-generated delegate field, so subscribers are not
		/// carried along when an Arrow is binary-serialized.
		/// </summary>
		[field:NonSerialized()]
		internal event BeforeChangeEventHandler BeforeChange; 
		[field:NonSerialized()]
		internal event AfterChangeEventHandler AfterChange; 

		/// <summary>
		/// Called only by the property setters, before the field changes; OnAfterChange follows
		/// once the new value is stored.
		/// </summary>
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
		
		//========
		// Arrow
		//========
		public static readonly Arrow None  = new Arrow();

		//========
		// Arrow
		//========
		public Arrow()
		{
			// Sets the same values that the properties' DefaultValue attributes declare and that
			// IsDefault tests for.
			Reset();
		}                          
                               

		//========
		// Arrow
		//========
		public Arrow(ArrowStyle style, ArrowSize size, ArrowAngle angle, bool filled)
		{
			// Assigns the fields directly, without raising change events. ArrowConverter finds
			// this constructor by its exact parameter types (style, size, angle, bool), so
			// changing the signature makes that lookup return null.
			this.style = style;
			this.size = size;
			this.angle = angle;
			this.filled = filled;
		}                                 
        
		//========
		// Arrow
		//========
		public Arrow(string format)
		{
			// Parses the ToString form, e.g. "Arrow; Small; deg15; Filled = True". Splitting on
			// ';' gives four parts; the first three are trimmed and parsed as case-sensitive enum
			// names, and the fourth is split on '='. Fewer parts throw IndexOutOfRangeException,
			// and unknown names throw ArgumentException.
			char []sep0 = {';'};	
			char []sep1 = {'='};	
            string []args0 = format.Split(sep0);
			
			this.style = (ArrowStyle)System.Enum.Parse(typeof(ArrowStyle), args0[0].Trim(), false);
			this.size = (ArrowSize)System.Enum.Parse(typeof(ArrowSize), args0[1].Trim(), false);
			this.angle = (ArrowAngle)System.Enum.Parse(typeof(ArrowAngle), args0[2].Trim(), false);  
			
			string[] filled0 = args0[3].Split(sep1);
			// Only an exact "True" after the '=' sets filled; "true" or any other text gives
			// false.
			this.filled = (filled0[1].Trim()==bool.TrueString);
		}
        
		//========
		// Arrow
		//========
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			// IXmlSerializable allows null here, since no schema is supplied.
			return null;
		}                                         
    
		//========
		// Arrow
		//========
		public void WriteXml(System.Xml.XmlWriter writer)
		{                              
			// The style goes under "Head", not "Style"; ReadXml reads back the same four attribute
			// names.
			writer.WriteAttributeString("Head", style.ToString());
			writer.WriteAttributeString("Size", size.ToString());
			writer.WriteAttributeString("Angle", angle.ToString());
			writer.WriteAttributeString("Filled", filled?"True":"False");			
		}                                          
        
		//========
		// Arrow
		//========
		public void ReadXml(System.Xml.XmlReader reader)
		{			
			// GetAttribute returns null for a missing attribute, and Enum.Parse then throws
			// ArgumentNullException.
			this.style = (ArrowStyle)System.Enum.Parse(typeof(ArrowStyle), 
				reader.GetAttribute("Head"), false);
			this.size = (ArrowSize)System.Enum.Parse(typeof(ArrowSize), 
				reader.GetAttribute("Size"), false);
			this.angle = (ArrowAngle)System.Enum.Parse(typeof(ArrowAngle), 
				reader.GetAttribute("Angle"), false);  													
			this.filled = (reader.GetAttribute("Filled")=="True");
			// Moves the reader past the arrow's element, which WriteXml fills only with
			// attributes, so the caller continues with the next node.
			reader.Read();
		}
        
		//========
		// Arrow
		//========
		public object Clone()
		{
			// Gives an independent Arrow with the same four values; BeforeChange and AfterChange
			// subscribers are not copied.
			return new Arrow(style, size, angle, filled);
		}                    
                        
		//========
		// Arrow
		//========
		public override string ToString()
		{ 	
			// Output matches what the string constructor parses, including "Filled = True" or
			// "Filled = False" from bool's ToString.
			System.Text.StringBuilder sbFormat = new System.Text.StringBuilder("");
			sbFormat.Append(style +"; "+size+"; "+angle+"; "+"Filled = "+filled);
			return sbFormat.ToString();	
		}                 
		
		//========
		// Arrow
		//========
		/// <summary>
		/// Returns a path with the points that define the endpoint of a link.
		/// </summary>
		/// <param name="pt1">Point on the link next to pt2</param>
		/// <param name="pt2">Endpoint of a link</param>
		public GraphicsPath GetPath(PointF pt1, PointF pt2)
		{
			// Uses a draw width of 1, so the tip is pulled back by only half a pixel times the
			// style's factor.
			return GetPathInt(pt1, pt2, 1);
		}
                                                   
		//========
		// Arrow
		//========                    		
		[DefaultValue(ArrowStyle.None)]	
		[NotifyParentProperty(true)]	
		[Description("Returns/sets the shape of the arrow head.")]
		public ArrowStyle Style
		{
			get {return this.style;}
			set 
			{
				// Events fire only on a real change, BeforeChange while the old value is still in
				// place and AfterChange after the new one is stored; Size, Angle and Filled repeat
				// this pattern.
				if (this.style != value)
				{
					this.OnBeforeChange(EventArgs.Empty); 
					this.style = value;    		
					this.OnAfterChange(EventArgs.Empty);
				}
			}
		}                        
   
		//========
		// Arrow  
		//======== 
		[DefaultValue(ArrowSize.Small)]	
		[NotifyParentProperty(true)]	
		[Description("Returns/sets the size of the arrow.")]
		public ArrowSize Size
		{
			get {return this.size;}
			set 
			{
				if (this.size != value)
				{
					this.OnBeforeChange(EventArgs.Empty); 
					this.size = value;    		
					this.OnAfterChange(EventArgs.Empty);
				}
			}
		}
                 
		//========
		// Arrow 
		//========
		[DefaultValue(ArrowAngle.deg15)]	
		[NotifyParentProperty(true)]	
		[Description("Returns/sets the angle of the arrow.")]
		public ArrowAngle Angle
		{
			get {return this.angle;}
			set 
			{
				if (this.angle != value)
				{
					this.OnBeforeChange(EventArgs.Empty); 
					this.angle = value;    		
					this.OnAfterChange(EventArgs.Empty);
				}
			}
		}
              
		//========
		// Arrow
		//========
		[DefaultValue(false)]	
		[NotifyParentProperty(true)]
		[Description("Determines if the arrow is filled with the drawing color or empty.")]
		public bool Filled
		{
			get {return this.filled;}
			set 
			{
				if (this.filled != value)
				{
					this.OnBeforeChange(EventArgs.Empty); 
					this.filled = value;    		
					this.OnAfterChange(EventArgs.Empty);
				}
			}
		}
                        
		//========
		// Arrow
		//========
		internal GraphicsPath GetPathInt(PointF pt1, PointF pt2, float drawWidth)
		{               
			PointF[]apt;
			// unit comes from integer division of the icon width, so a 32-pixel icon gives unit 8
			// and sizeArr = sqrt(128), about 11.31; a size value of 0 then gives about 5.66 and 1
			// gives about 11.31.
			float sizeHead = ((int)this.size+1)*Arrow.sizeArr/2f;
			RectangleF rect;
			GraphicsPath path = new GraphicsPath();
			
			// A style with no case here, such as None, leaves the path empty, so nothing is drawn.
			switch(this.style)
			{
				case ArrowStyle.Circle:
					rect = GetCircleRect(pt1, pt2, sizeHead, drawWidth);
					// GetCircleRect returns an empty rectangle when both points coincide.
					path.AddEllipse(rect);
					break;
				case ArrowStyle.Arrow:
				case ArrowStyle.HalfArrow:
					// Both close tip and two points into a triangle; for HalfArrow, GetArrowPoints
					// has already replaced the second barb.
					apt = new PointF[3];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddPolygon(apt);
					break;
				case ArrowStyle.OpenedHalfArrow:
					apt = new PointF[3];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[0], apt[1]);
					break;
				case ArrowStyle.OpenedArrow:
					apt = new PointF[3];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[0], apt[1]);
					path.AddLine(apt[0], apt[2]);
					break;
				case ArrowStyle.Losange:
					apt = new PointF[4];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					// After GetArrowPoints, apt[2] is the far vertex and apt[3] the second barb,
					// so this order walks around the rhombus.
					path.AddPolygon(new PointF[]{apt[0], apt[1], apt[2], apt[3]});
					break;
				case ArrowStyle.Fork:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					// For fork styles apt[0] is the back point and apt[1], apt[2] are the
					// reflected barbs, so this triangle opens toward the endpoint.
					path.AddPolygon(new PointF[]{apt[0], apt[1], apt[2]});
					break;
				case ArrowStyle.ClosedFork:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddPolygon(new PointF[]{apt[0], apt[1], apt[2]});
					// Drawn there and back so the bar between the saved barbs stays a plain line
					// inside the path figure.
					path.AddLine(apt[3], apt[4]);
					path.AddLine(apt[4], apt[3]);
					break;
				case ArrowStyle.Many:				
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[0], apt[1]);
					path.AddLine(apt[0], apt[2]);
					// The three prongs meet at apt[0] and spread to the two reflected barbs and
					// the endpoint itself.
					path.AddLine(apt[0], pt2);
					break;
				case ArrowStyle.ManyOptional:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[0], apt[1]);
					path.AddLine(apt[0], apt[2]);
					path.AddLine(apt[0], pt2);
					// The circle is placed on the link's side of apt[0], beyond the prongs.
					rect = GetCircleRect(pt1, apt[0], sizeHead, drawWidth);
					path.AddEllipse(rect);
					break;
				case ArrowStyle.OneOrMany:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[0], apt[1]);
					path.AddLine(apt[0], apt[2]);
					path.AddLine(apt[0], pt2);
					// Adds a bar through apt[0] to the saved barb points in apt[4] and apt[3].
					path.AddLine(apt[0], apt[4]);
					path.AddLine(apt[0], apt[3]);
					break;
				case ArrowStyle.One:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[3], apt[4]);
					path.AddLine(apt[4], apt[3]);
					break;
				case ArrowStyle.OneOptional:
					apt = new PointF[5];
					GetArrowPoints(pt1, pt2, apt, sizeHead, drawWidth);
					path.AddLine(apt[3], apt[4]);
					path.AddLine(apt[4], apt[3]);
					// Circle beyond apt[0], with the shortened bar from GetArrowPoints in apt[3]
					// and apt[4].
					rect = GetCircleRect(pt1, apt[0], sizeHead, drawWidth);
					path.AddEllipse(rect);
					break;
			}
			return path;
		}

		/// <summary>
		/// Equal when all four values match; null or a non-Arrow gives false.
		/// </summary>
		internal bool Equals(Object obj)
		{
			bool b;
			if(obj is Arrow)
			{                
				Arrow arr2 = obj as Arrow;				
				b = (this.style==arr2.style
					&& this.size==arr2.size && this.angle==arr2.angle
					&& this.filled==arr2.filled);          
			}
			else
			   b = false;	
			return b;
		}                                                
		                                                     
		//========
		// Arrow
		//========
		internal void Reset() 
		{             
			style = ArrowStyle.None;
			size = ArrowSize.Small;
			angle = ArrowAngle.deg15;
			filled = false;
		}
              
		//========
		// Arrow
		//========
		internal void Reset2() 
		{             
			// Same as Reset except that the style is Arrow; IsDefault2 tests for exactly these
			// values.
			style = ArrowStyle.Arrow;
			size = ArrowSize.Small;
			angle = ArrowAngle.deg15;
			filled = false;
		}
              
		//========
		// Arrow
		//========
		internal bool IsDefault()
		{                          
			bool flag;
			flag = ((int)this.style==(int)ArrowStyle.None
				&& this.size==ArrowSize.Small && (int)this.angle==(int)ArrowAngle.deg15
				&& !this.filled);
			return flag;
		}

		//========
		// Arrow
		//========
		internal bool IsDefault2()
		{                          
			bool flag;
			flag = (this.style==ArrowStyle.Arrow && this.size==ArrowSize.Small
				&& (int)this.angle==(int)ArrowAngle.deg15 && !this.filled);
			return flag;
		}
                                                      
		//========
		// Arrow
		//======== 
		private bool Category1()
		{
			// These groups decide how far the tip is pulled back from the endpoint in
			// GetArrowPoints and GetAdjustedLastPoint.
			return(style==ArrowStyle.Arrow || style==ArrowStyle.OpenedArrow || style==ArrowStyle.Losange);
		}                                 
        
		//======== 
		// Arrow
		//======== 
		private bool Category2()
		{
			return(style==ArrowStyle.Fork || style==ArrowStyle.ClosedFork);
		}
		                          
		//======== 
		// Arrow
		//======== 
		private bool Category3()
		{    
			return(style==ArrowStyle.HalfArrow);  
		}
                        
		//======== 
		// Arrow
		//======== 
		private bool Category4()
		{    
			return(style==ArrowStyle.OpenedHalfArrow);  				
		}
        
		//======== 
		// Arrow
		//======== 
		/// <summary>
		/// Trackers appear exactly on the end points of links, but what we
		/// like most is to see tracker on the arrow heads as a result the 
		/// end points are getting longer, this method assures tracker appears 
		/// exactly on the end point of the link tail. This is useful for moves
		/// see MovingTracker
		/// </summary>
		/// <param name="pt1">point on the last section</param>
		/// <param name="pt2">end point of the link</param>
		internal PointF GetAdjustedLastPoint(PointF pt1, PointF pt2, float drawWidth)
		{                               
			// Shifts pt2 exactly as GetArrowPoints does for the first three categories, with the
			// same sine of the half-angle, so a tracker lands where the head's tip is drawn.
			// OpenedHalfArrow and the other styles return pt2 unchanged.
			float cos;
			float dx = pt1.X-pt2.X;
			float dy = pt2.Y-pt1.Y;
			float dist1 = (float)Math.Sqrt(dx*dx+dy*dy); 
			// Coincident points give no direction, so the point is returned as it is.
			if(dist1==0)
				return pt2;
			
			float sinus = dx/dist1, cosinus = dy/dist1;
			
			switch(this.angle)
			{
				case ArrowAngle.deg30:
					cos=SIN_30;
					break;
				case ArrowAngle.deg45:
					cos=(float)SIN_45;
					break;
				default: //case ArrowAngle.deg15:
					cos=SIN_15;
					break;
			}
			if(Category1())
			{
				pt2.X+=(drawWidth/2)*sinus/cos;
				pt2.Y-=(drawWidth/2)*cosinus/cos;
			}
			else if(Category2())
			{
				pt2.X+=(drawWidth/2)*sinus;
				pt2.Y-=(drawWidth/2)*cosinus;
			}
			else if(Category3())
			{
				pt2.X+=(drawWidth/2)*sinus/cos*2;
				pt2.Y-=(drawWidth/2)*cosinus/cos*2;
			}
			return pt2;
		}                                                 
		                                     
		//==========
		// Arrow
		//========== 
		private void GetArrowPoints(PointF pt1, PointF pt2, PointF[] aptArr, float sizeArr, float drawWidth)
		{
			float COS, SIN;
			float dx = pt1.X-pt2.X;
			float dy = pt2.Y-pt1.Y;
			float dist1 = (float)Math.Sqrt(dx*dx+dy*dy); 
			// With no direction every output point collapses onto pt1, so any path built from them
			// has no extent.
			if(dist1==0)
			{
				for(int i=0;i<aptArr.Length;i++)
					aptArr[i] = pt1;
				return;
			}  
			
			// The Y difference is taken as pt2 - pt1, so (cosinus, -sinus) is the unit step from
			// pt2 toward pt1 in screen coordinates.
			float cosinus = dx/dist1, sinus = dy/dist1;
			
			switch(this.angle)
			{
				case ArrowAngle.deg30:
					COS=COS_30;
					SIN=SIN_30;
					break;
				case ArrowAngle.deg45:
					COS=COS_45;
					SIN=SIN_45;
					break;
				default://case ArrowAngle.deg15:
					COS=COS_15;
					SIN=SIN_15;
					break;
			}                        
			if(Category1())
			{
				// Example: for deg15 and a width of 4, the tip moves 2/0.259, about 7.72 pixels,
				// toward pt1. Forks move only 2, HalfArrow twice the first amount, and
				// OpenedHalfArrow half of it.
				pt2.X+=(drawWidth/2)*cosinus/SIN;
				pt2.Y-=(drawWidth/2)*sinus/SIN;
			}
			else if(Category2())
			{
				pt2.X+=(drawWidth/2)*cosinus;
				pt2.Y-=(drawWidth/2)*sinus;
			}
			else if(Category3())
			{
				pt2.X+=(drawWidth/2)*cosinus/SIN*2;
				pt2.Y-=(drawWidth/2)*sinus/SIN*2;
			}                     
			else if(Category4())
			{
				pt2.X+=(drawWidth/2)*cosinus/SIN/2;
				pt2.Y-=(drawWidth/2)*sinus/SIN/2;
			}

			float k = sizeArr*COS*cosinus;
			float m = sizeArr*SIN*sinus;
			float l = sizeArr*SIN*cosinus;
			float n = sizeArr*COS*sinus;
			
			aptArr[0] = pt2;                               
                                                                     
			// Each barb lies sizeArr back from the tip along the link, turned by plus or minus the
			// half-angle (COS along the link, SIN across it).
			aptArr[1].X = pt2.X + k + m;  
			aptArr[1].Y = pt2.Y + l - n;

			aptArr[2].X = pt2.X + k - m;
			aptArr[2].Y = pt2.Y - l - n;
               
			switch(style)
			{
				case ArrowStyle.Fork:
				case ArrowStyle.Many:
				case ArrowStyle.ManyOptional:
				case ArrowStyle.ClosedFork:
				case ArrowStyle.One:	
				case ArrowStyle.OneOrMany:        
					// The original barbs are saved in apt[3] and apt[4]. apt[1] and apt[2] are
					// rebuilt as pt minus each barb's offset, mirroring the barbs through pt.
					aptArr[3] = aptArr[1];		
					aptArr[4] = aptArr[2];		
					PointF pt = AddFlow.MiddlePoint(aptArr[1], aptArr[2]);      
					aptArr[0] = pt;  
					aptArr[1].X = pt.X - k - m;  
					aptArr[1].Y = pt.Y - l + n;
					aptArr[2].X = pt.X - k + m;
					aptArr[2].Y = pt.Y + l + n;
					break;        
				case ArrowStyle.OneOptional:
					aptArr[3] = aptArr[1];		
					aptArr[4] = aptArr[2];		
					pt = AddFlow.MiddlePoint(aptArr[1], aptArr[2]);      
					aptArr[0] = pt;         
					aptArr[1].X = pt.X - k - m;  
					aptArr[1].Y = pt.Y - l + n;
					aptArr[2].X = pt.X - k + m;
					aptArr[2].Y = pt.Y + l + n;
			  
					// Pairs each mirrored point with the opposite saved barb; the bar drawn
					// between the two resulting points replaces the saved barbs.
					pt = AddFlow.MiddlePoint(aptArr[1], aptArr[4]);
					aptArr[4] = AddFlow.MiddlePoint(aptArr[2], aptArr[3]);
					aptArr[3] = pt;
					break;        
                       
				case ArrowStyle.HalfArrow:
				case ArrowStyle.OpenedHalfArrow:
					// The second barb becomes AddFlow.MiddlePoint of both barbs, so the head uses
					// only one true barb.
					aptArr[2] = AddFlow.MiddlePoint(aptArr[1], aptArr[2]);		
					break;        
                       
				case ArrowStyle.Losange:
					pt = AddFlow.MiddlePoint(aptArr[1], aptArr[2]);
					// Doubles the vector from the tip to pt, placing the far vertex twice as far
					// from the tip as pt.
					pt.X = pt2.X+2*(pt.X-pt2.X);
					pt.Y = pt2.Y+2*(pt.Y-pt2.Y);
					aptArr[3] = aptArr[2];		
					aptArr[2] = pt;
					break;        
			}
		}
              
		//========
		// Arrow
		//========
		private RectangleF GetCircleRect(PointF pt1, PointF pt2, float sizeArr, float drawWidth)
		{
			RectangleF rect = RectangleF.Empty;
			float dx = pt1.X-pt2.X;
			float dy = pt2.Y-pt1.Y;
			float dist1 = (float) Math.Sqrt(dx*dx+dy*dy); 
			if(dist1==0)
				// Setting it empty will prevent from its drawing
				return rect;	
			float cosinus = dx/dist1, sinus = dy/dist1;
			
			// Pulls the point by half the width toward pt1, then centres a square of side sizeArr
			// on it and offsets it by sizeArr/2 toward pt1. The circle's edge therefore touches
			// the pulled point.
			pt2.X+=(drawWidth/2)*cosinus;
			pt2.Y -= (drawWidth/2)*sinus;
			float k = sizeArr/2;
			rect = RectangleF.FromLTRB(pt2.X-k, pt2.Y-k, pt2.X+k, pt2.Y+k);
			rect.Offset(k*dx/dist1, -k*dy/dist1);	
			return rect;
		}
	}
}
