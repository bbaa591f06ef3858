using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Norritia.Flow.Properties;

namespace Norritia.Flow
{
	/// <summary>
	/// Represents a node that exists in the collection of an AddFlow control
	/// </summary>
	/// <remarks>
	/// <para>A Node is an important item of the collection in an AddFlow object.  
	/// It can be connected to other nodes with links.  It can be resized and can 
	/// be drawn with several shapes.  The drawing of a node is completely 
	/// configurable. Several properties have an impact on it: DrawColor, 
	/// FillColor, Shape, Trimming etc.</para>
	/// <para>In terms of connection, a node is created with attributes that 
	/// describe whether it accepts incoming links and/or outgoing links.  It can also 
	/// be defined as a logical or physical node depending on whether it belongs to
	/// the logical part of the graph or not.  A logical node can be moved
	/// horizontally, vertically, both directions or none.  It is possible to
	/// associate a text to a node but there are other pieces of information 
	/// available to the users such as Tag or Tooltip.  The Url can be used to specify 
	/// whether a URL is attached to the node.</para>
	/// <para>When a node is associated with an image, it is possible to determine
	/// how they are organized in a node.  The text can be placed in several constrained positions
	/// (top, left, right, bottom) and the image can be placed with the same constraints or relatively to the 
	/// text. It is also possible to get the node resized according the size of the image in order 
	/// to display it entirely.</para>
	/// <para>A node can be the owner of some items whose one remarkable kind is the label.  Actually, a label is a Link 
	/// or a Node whose function is to display other Nodes and Links.  A node is an owner of a label when 
	/// the label is an instance of a Node (the sub-item in the collection of items belonging to the parent's item collection)
	/// and if the Parent property is set to the instance of the parent item.</para>
	/// <para>A node can also have children (other nodes) when some of the AttachmentStyles are set to values that are different
	/// from None.  In this case, the children of the node follow the parent as it is moved or resized.</para>
	/// <para>When a node is a label, it has properties such as ImagePosition and Alignment that defines the layout of the text and the
	/// image within the node.  A node can also stretch itself according to the text or the image or both depending on the value
	/// of the AutoSize property.</para>
	/// <para>Selection within the collection <i>Nodes</i> is really straightforward:</para>
	/// <para><c>AddFlow1.Selection = AddFlow1.Nodes[0]</c></para>
	/// </remarks>
	public class Node : Item, ICloneable, IXmlSerializable
	{
		#region Fields

		/// <summary>
		/// The number of handles that a node can have
		/// </summary>
		internal const int HandlesNode = 8;
		/// <summary>
		/// The minimum margin (in percentage) between the text and the borders of the node
		/// </summary>
		internal const int MinTextMargin = 0;
		/// <summary>
		/// The maximum margin (in percentage) between the text and the borders of the node
		/// </summary>
		internal const int MaxTextMargin = 50;

		internal Shape shape;
		internal StringTrimming trimming;
		internal LinearGradientMode gradientMode;
		internal AttachmentStyle attachmentStyle;
		internal Alignment alignment;
		internal AutoSize autoSize;
		internal ImagePosition imagePosition;
		internal DockStyle dock;
		internal Color fillColor;
		internal Color gradientColor;
		internal PointF imageLocation;
		internal Size textMargin;
		internal int imageIndex;
		internal bool xMoveable;
		internal bool yMoveable;
		internal bool xSizeable;
		internal bool ySizeable;
		internal bool inLinkable;
		internal bool outLinkable;
		internal bool labelEdit;
		internal bool transparent;
		internal bool gradient;
		internal bool isEditing;
		internal bool b1;
		internal bool b2;
		/// <summary>
		/// The shadow rectangle stored before a change of the shadow
		/// </summary>
		internal RectangleF rc2;
		internal int postOrderNumber;
		/// <summary>
		/// The links connected to the node
		/// </summary>
		internal ArrayList aLinks;
		internal SizeF offsetParent;
		internal int segmentParent;
		internal Item parent;
		internal int indexParent;

		#endregion Fields

		#region Constructors
		/// <summary>
		/// Constructs a default node
		/// </summary>
		/// <remarks>
		/// <para>A node is created with default settings.</para>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// <para>The non-optional parameters of a node are:</para>
		/// <list type="bullet">
		/// <item>the rectangle that holds the node (4 values)</item>
		/// <item>the text associated with the node</item>
		/// <item>the shape that fits in the rectangle (see the Shape class)</item>
		/// </list>
		/// </remarks>
		public Node() 
		{
			Init();
		}

		/// <summary>
		/// Constructs a node with its rectangle
		/// </summary>
		/// <param name="left">The X position of the node (in world coordinates)</param>
		/// <param name="top">The Y position of the node (in world coordinates)</param>
		/// <param name="width">The width of the node</param>
		/// <param name="height">The height of the node</param>
		/// <remarks>
		/// <para>A node is created with default settings.</para>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(float left, float top, float width, float height) 
		{
			// The rectangle is checked before Init. Init never touches rc, so the rectangle set
			// here survives.
			if (left < 0 || top < 0 || width < 0 || height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(left, top, width, height);
			Init();
		}

		/// <summary>
		/// Constructs a node with its rectangle and the text it contains
		/// </summary>
		/// <param name="left">The X position of the node (in world coordinates)</param>
		/// <param name="top">The Y position of the node (in world coordinates)</param>
		/// <param name="width">The width of the node</param>
		/// <param name="height">The height of the node</param>
		/// <param name="text">The text displayed in the node</param>
		/// <remarks>
		/// <para>A node is created with default settings.</para>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(float left, float top, float width, float height, string text)
		{
			if (left < 0 || top < 0 || width < 0 || height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(left, top, width, height);
			Init();
			this.text = text;
		}

		/// <summary>
		/// Constructs a node with its rectangle
		/// </summary>
		/// <param name="rectangle">The rectangle that describes the node</param>
		/// <remarks>
		/// <para>A node is created with default settings.</para>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(RectangleF rectangle)
		{
			if (rectangle.Left < 0 || rectangle.Top < 0 || rectangle.Width < 0 || rectangle.Height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(rectangle.Location, rectangle.Size);
			Init();
		}

		/// <summary>
		/// Constructs a node with a default node
		/// </summary>
		/// <param name="defnode">The default node that is used to set all the properties of the new node</param>
		/// <remarks>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for whose objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(DefNode defnode)
		{
			InitWithDefNode(defnode);
		}

		/// <summary>
		/// Constructs a node with its rectangle and a default node
		/// </summary>
		/// <param name="left">The X position of the node (in world coordinates)</param>
		/// <param name="top">The Y position of the node (in world coordinates)</param>
		/// <param name="width">The width of the node</param>
		/// <param name="height">The height of the node</param>
		/// <param name="defnode">The default node that is used to set all the properties of the new node</param>
		/// <remarks>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for some objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(float left, float top, float width, float height, DefNode defnode)
		{
			if (left < 0 || top < 0 || width < 0 || height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(left, top, width, height);
			InitWithDefNode(defnode);
		}

		/// <summary>
		/// Constructs a node with its rectangle and a default node
		/// </summary>
		/// <param name="left">The X position of the node (in world coordinates)</param>
		/// <param name="top">The Y position of the node (in world coordinates)</param>
		/// <param name="width">The width of the node</param>
		/// <param name="height">The height of the node</param>
		/// <param name="text">The text displayed in the node</param>
		/// <param name="defnode">The default node that is used to set all the properties of the new node</param>
		/// <remarks>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(float left, float top, float width, float height, 
			string text, DefNode defnode)
		{
			if (left < 0 || top < 0 || width < 0 || height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(left, top, width, height);
			InitWithDefNode(defnode);
			this.text = text;		
		}

		/// <summary>
		/// Constructs a node with its rectangle and a default node
		/// </summary>
		/// <param name="rectangle">The rectangle that describes the node</param>
		/// <param name="defnode">The default node that is used to set all the properties of the new node</param>
		/// <remarks>
		/// <para>Most of the parameters of a node can be set after the instanciation.  
		/// The properties have the prefix 'Node' for most of them.  An exception is the internal/external 
		/// default settings for held objects that have their own settings mechanism.</para>
		/// </remarks>
		public Node(RectangleF rectangle, DefNode defnode)
		{
			if (rectangle.Left < 0 || rectangle.Top < 0 || rectangle.Width < 0 || rectangle.Height < 0)
			{
				throw new AddFlowException(Resources.OutOfAreaError);
			}
			rc = new RectangleF(rectangle.Location, rectangle.Size);
			InitWithDefNode(defnode);
		}


		private void Init()
		{
			font = Control.DefaultFont;
			fillColor = SystemColors.Window;
			drawColor = SystemColors.WindowText;
			textColor = SystemColors.WindowText;
			gradientColor = SystemColors.Control;
			gradientMode = LinearGradientMode.BackwardDiagonal;
			hidden = false;
			logical = true;
			selectable = true;
			ownerDraw = false;
			xMoveable = true;
			yMoveable = true;
			xSizeable = true;
			ySizeable = true;
			inLinkable = true;
			outLinkable = true;
			transparent = false;
			gradient = false;
			labelEdit = true;

			highlightChildren = true;
			removeChildren = true;

			attachmentStyle = AttachmentStyle.Item;
			alignment = Alignment.CenterMIDDLE;
			autoSize = AutoSize.None;
			imagePosition = ImagePosition.RelativeToText;
			dock = DockStyle.None;

			// The shadow offset is an eighth of the system icon size. For 32×32 icons this is 4×4.
			shadow = new Shadow(ShadowStyle.None, 
				SystemColors.GrayText, new Size(SystemInformation.IconSize.Width / 8, SystemInformation.IconSize.Height / 8));
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange); 
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
			shape = new Shape(ShapeStyle.Ellipse, ShapeOrientation.so_0);
			shape.BeforeChange += new Shape.BeforeChangeEventHandler(shape_BeforeChange);
			shape.AfterChange += new Shape.AfterChangeEventHandler(shape_AfterChange);
			trimming = StringTrimming.None;
			drawWidth = 1;
			dashStyle = DashStyle.Solid;
			backMode = BackMode.Transparent;
			textMargin = new Size(0, 0);

			// −1 means no image.
			imageIndex = -1;
			imageLocation = new PointF(0, 0);

			b1 = true;
			b2 = true;
			isEditing = false;
			postOrderNumber = 0;

			// Every link of the node is kept in aLinks. A reflexive link is stored twice.
			aLinks = new ArrayList();

			offsetParent = SizeF.Empty;
			segmentParent = 0;
			parent = null;
			// −1 means no parent index is written to XML.
			indexParent = -1;
		}

		internal void InitWithDefNode(DefNode defnode)
		{
			// With a null default node, every field is left as the runtime default.
			if (defnode == null)
				return;

			font = defnode.font;
			fillColor = defnode.fillColor;
			drawColor = defnode.drawColor;
			textColor = defnode.textColor;
			gradientColor = defnode.gradientColor;
			gradientMode = defnode.gradientMode;
			hidden = defnode.hidden;
			logical = defnode.logical;
			selectable = defnode.selectable;
			ownerDraw = defnode.ownerDraw;
			xMoveable = defnode.xMoveable;
			yMoveable = defnode.yMoveable;
			xSizeable = defnode.xSizeable;
			ySizeable = defnode.ySizeable;
			inLinkable = defnode.inLinkable;
			outLinkable = defnode.outLinkable;
			transparent = defnode.transparent;
			gradient = defnode.gradient;
			backMode = defnode.backMode;
			labelEdit = defnode.labelEdit;

			highlightChildren = defnode.highlightChildren;
			removeChildren = defnode.removeChildren;

			attachmentStyle = defnode.attachmentStyle;
			alignment = defnode.alignment;
			autoSize = defnode.autoSize;
			imagePosition = defnode.imagePosition;
			dock = defnode.dock;

			// The shape and shadow are cloned, so later edits to the default node do not reach
			// this node. The handlers go on the clones.
			shadow = (Shadow) defnode.shadow.Clone();
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange); 
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
			shape = (Shape) defnode.shape.Clone();
			shape.BeforeChange += new Shape.BeforeChangeEventHandler(shape_BeforeChange);
			shape.AfterChange += new Shape.AfterChangeEventHandler(shape_AfterChange);
			trimming = defnode.trimming;
			drawWidth = defnode.drawWidth;
			dashStyle = defnode.dashStyle;
			textMargin = defnode.textMargin;

			imageIndex = defnode.imageIndex;
			imageLocation = defnode.imageLocation;

			text = defnode.text;
			tooltip = defnode.tooltip;
			url = defnode.url;

			b1 = true;
			b2 = true;
			isEditing = false;
			postOrderNumber = 0;

			aLinks = new ArrayList();

			offsetParent = SizeF.Empty;
			segmentParent = 0;
			parent = null;
			indexParent = -1;
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// This records the shadow rectangle before the change into rc2, so shadow_AfterChange can
		/// compare the old and new extents.
		/// </summary>
		private void shadow_BeforeChange(object sender, System.EventArgs e)
		{
			// Notice that this event MUST NOT have any side effect with the source code
			// below otherwise the program is going to freeze completely since this line
			// will be called once again
			if (af != null)
			{
				rc2 = GetRectShadow();
				if (af.undo.CanUndoRedo && !af.undo.SkipUndo)
				{
					af.undo.SubmitTask(new ItemShadowTask(this));
				}
			}
		}

		private void shadow_AfterChange(object sender, System.EventArgs e)
		{
			if (af != null)
			{
				InvalidateItem();
				af.IncrementChangedFlag(1);
				RectangleF rc3 = GetRectShadow();
				float dL = rc3.Left - rc2.Left;
				float dT = rc3.Top - rc2.Top;
				float dW = rc3.Width - rc2.Width;
				float dH = rc3.Height - rc2.Height;
				// The graph rectangle is grown incrementally when the shadow moved or grew past
				// the right or bottom edge of the graph.
				if ((dL > 0 && rc3.Right > af.GraphRect.Right) || (dT > 0 && rc3.Bottom > af.GraphRect.Bottom) ||
					(dW > 0 && rc3.Right > af.GraphRect.Right) || (dH > 0 && rc3.Bottom > af.GraphRect.Bottom))
				{
					af.UpdateRect2(rc3);
				}
				else if ((dL < 0 && rc3.Right - dL >= af.GraphRect.Right) || (dT < 0 && rc3.Bottom - dT >= af.GraphRect.Bottom) ||
					(dW < 0 && rc3.Right - dW >= af.GraphRect.Right) || (dH < 0 && rc3.Bottom - dH >= af.GraphRect.Bottom))
				{
					af.UpdateRect();
				}
			}
		}

		private void shape_BeforeChange(object sender, System.EventArgs e)
		{
			if (af != null && af.undo.CanUndoRedo && !af.undo.SkipUndo)
			{
				af.undo.SubmitTask(new NodeShapeTask(this));
			}
		}

		private void shape_AfterChange(object sender, System.EventArgs e)
		{
			if (af != null)
			{
				AdjustNodeLinks();
				InvalidateItem();
				af.IncrementChangedFlag(1);
			}
		}

		#endregion Events

		#region Node attributes

		/// <summary>
		/// Gets/sets the reference of the item using this node as a label.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Parent returns the reference of the item in which the node label is configured.
		/// This property can be used to test whether the node is used for a label, or not.
		/// In this case, the parent is null.  
		/// It can also be used to configure the node as a label.
		/// </para>
		/// </remarks>
		[Category("Data"),
					Description("Returns/sets the reference of the item using this node as a label."),
		Browsable(false)]
		public Item Parent
		{
			get 
			{
				return parent; 
			}
			set 
			{ 
				// Assigning a parent requires the node to be in a graph. The other setters instead
				// just store the value when it is not.
				if (Existing == false)
				{
					throw new AddFlowException(Resources.ItemMustBeInGraphError);
				}
				if (value != parent)
				{
					// The undo task is submitted before the change, so it captures the old parent.
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new SetParentTask(this));
					}
					SetParentInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the attachment style of the node when used as a label
		/// </summary>
		/// <remarks>
		/// <para>A node can be the owner of other nodes when they are used as labels. 
		/// Actually, a label is either a Link or a Node whose
		/// function is to display other Nodes and Links.  
		/// A node is an owner of a label when the label is an instance of a Node 
		/// (the sub-item in the collection of items belonging to the parent's item collection)
		/// and if the Parent property is set to the parent item.
		/// </para>
		/// <para>When using the value <b>AttachmentStyle.Item</b>, when the node is moved or resized,
		/// the label can react depending on how the Dock property has been set.</para>
		/// </remarks>
		[Category("Appearance"),
		Description("Returns/sets the AttachmentStyle of the node when used as a label.")]
		public AttachmentStyle AttachmentStyle
		{
			get { return attachmentStyle; }
			set
			{
				if (attachmentStyle != value)
				{
					// A node not yet in a graph takes the value with no undo, repaint or relayout.
					// This is the same pattern in every setter below.
					if (!Existing)
					{
						attachmentStyle = value;
						return;
					}
					// When an undo group is already open, this change joins it. Otherwise a group
					// is opened, so the task and the child re-placement it triggers undo together.
					bool groupStarted = false;
					if (af.UndoAllowed)
					{
						groupStarted = af.undo.IsCurrentActionGroup();
						if (!groupStarted)
						{
							af.undo.BeginActionInternal(Action.AttachmentStyle);
						}
						af.undo.SubmitTask(new NodeStyleTask(this, Action.AttachmentStyle));
					}
					SetAttachmentStyleInt(value);
					if (af.UndoAllowed && !groupStarted)
					{
						af.undo.EndActionInternal();
					}
					af.IncrementChangedFlag(1);
				}
			}
		}


		/// <summary>
		/// Returns/sets the dock style of the node (applies when node is used as a label).
		/// </summary>
		/// <remarks>
		/// <para>A node can be the owner of other nodes when they are used as labels. A label is either a Link or a Node whose
		/// function is to display other Nodes and Links.  A node is an owner of a label when the label is an instance 
		/// of a Node (the sub-item in the collection of items belonging to the parent's item collection)
		/// and if the Parent property is set the instance of the parent item.
		/// </para>
		/// </remarks>
		[Category("Appearance"),
		Description("Returns/sets the dock style of the node")]
		public DockStyle Dock
		{
			get { return dock; }
			set
			{
				if (dock != value)
				{
					if (!Existing)
					{
						dock = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.Dock));
					}
					SetDockInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the index of the image in the ImageList
		/// </summary>
		[Category("Appearance")]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				if (imageIndex != value)
				{
					if (!Existing)
					{
						imageIndex = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeImageIndexTask(this));
					}
					imageIndex = value;
					InvalidateItem();
					InvalidateHandles();
					af.IncrementChangedFlag(1);
				}
			}
		}
		
		/// <summary>
		/// Gets/sets the location within the node in which the associated picture must be rendered
		/// </summary>
		/// <remarks>
		/// <para>This applies only if ImagePosition is set to ImagePosition.Custom;
		/// otherwise both values of X and Y are ignored.
		/// </para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		Category("Appearance")]
		public PointF ImageLocation
		{
			get { return imageLocation; }
			set
			{
				if (imageLocation != value)
				{
					if (!Existing)
					{
						imageLocation = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeImageLocationTask(this));
					}
					imageLocation = value;
					InvalidateItem();
					InvalidateHandles();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the rectangle that defines the node.
		/// </summary>
		/// <remarks>
		/// <para>This property defines the area that contains the node drawing.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		Category("Layout")]
		public RectangleF Rect
		{
			get { return rc; }
			set
			{
				if (RC.Equals(value) == false)
				{
					// A negative coordinate or size throws here, whereas Location ignores negative
					// values silently.
					if (value.Left < 0 || value.Top < 0 || value.Width < 0 || value.Height < 0)
					{
						throw new AddFlowException(Resources.OutOfAreaError);
					}
					if (!Existing)
					{
						rc = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodePositionTask(this, Action.NodeMoveAndSize));
					}
					SetRectInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the location of the node (its top-left corner)
		/// </summary>
		/// <remarks>
		/// <para>This position is given in world coordinates (pixels on a page of 96 dpi).  
		/// Negative coordinates are ignored.</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		Category("Layout")]
		public virtual PointF Location
		{
			get { return RC.Location; }
			set
			{
				if (RC.Location != value)
				{
					// A negative location is silently ignored rather than rejected.
					if (value.X < 0 || value.Y < 0)
					{
						return;
					}
					if (!Existing)
					{
						RectangleF rc = RC;
						rc.Location = value;
						RC = rc;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodePositionTask(this, Action.NodeMove));
					}
					SetLocationInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the size of the node
		/// </summary>
		/// <remarks>
		/// <para>This size is given in world coordinates (pixels on a page of 96 dpi).</para>
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		Category("Layout")]
		public SizeF Size
		{
			get { return RC.Size; }
            set
            {
                if (RC.Size != value)
                {
                    if (value.Width < 0 || value.Height < 0)
                    {
                        throw new AddFlowException(Resources.OutOfAreaError);
                    }

                    if (!Existing)
                    {
                        RectangleF rc = RC;
                        rc.Size = value;
                        RC = rc;
                        return;
                    }

                    if (af.UndoAllowed)
                    {
                        af.undo.SubmitTask(new NodePositionTask(this, Action.NodeResize));
                    }

                    SetSizeInt(value);

                    af.IncrementChangedFlag(1);
                }
            } 
		}
		/// <summary>
		/// Returns/sets the text displayed in the node.
		/// </summary>
		/// <example>
		/// <code>
		/// using System;
		/// using System.Drawing;
		/// using System.Windows.Forms;
		/// using Norritia.Flow;
		/// 
		/// class SampleAddFlow
		/// {
		///		public SampleAddFlow()
		///		{
		///			AddFlow af = new AddFlow();
		///			
		///			Node node = new Node(10, 10, 100, 100);
		///			node.Text = "This is a node";
		///			af.Nodes.Add(node);
		///			
		///			MainForm form = new MainForm();
		///			form.Controls.Add(af);
		///			form.Show();
		///			Application.Run(form);
		///		}
		///
		///		public static void Main()
		///		{
		///			new SampleAddFlow();
		///		}
		///	}
		/// </code>
		/// </example>
		[Category("Data"),
		Description("Returns/sets the text associated with the node")]
		public override string Text
		{
			get { return text; }
			set
			{
				if (text != value)
				{
					if (!Existing)
					{
						text = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeTextTask(this));
					}
					SetTextInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the font used to display the text if any
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the font used to display the text associated to the node")]
		public sealed override Font Font
		{
			get { return font; }
			set
			{
				if (!font.Equals(value))
				{
					if (!Existing)
					{
						font = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new ItemFontTask(this));
					}
					SetFontInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the width of the pen used to draw the border of the Node.
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the pen width used to draw the node")]
		public override int DrawWidth
		{
			get { return drawWidth; }
			set
			{
				if (value < 0)
				{
					throw new AddFlowException(Resources.DrawWidthCannotBeNegative);
				}

				if (drawWidth != value)
				{
					if (!Existing)
					{
						drawWidth = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new ItemDrawWidthTask(this));
					}
					SetDrawWidthInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the DashStyle of the pen used to draw the border of the Node.
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the DashStyle of the pen width used to draw the node")]
		public override DashStyle DashStyle
		{
			get { return dashStyle; }
			set
			{
				// Custom is never accepted and is ignored without error.
				if (dashStyle != value && value != DashStyle.Custom)
				{
					if (!Existing)
					{
						dashStyle = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new ItemDashStyleTask(this));
					}
					SetDashStyleInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the background color of the node
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the color used to fill the node")]
		public Color FillColor
		{
			get { return fillColor; }
			set
			{
				if (fillColor != value)
				{
					if (!Existing)
					{
						fillColor = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFillColorTask(this));
					}
					fillColor = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the second color of the linear gradient (this color is optional)
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the color used to draw a gradient with the FillColor")]
		public Color GradientColor
		{
			get { return gradientColor; }
			set
			{
				if (gradientColor != value)
				{
					if (!Existing)
					{
						gradientColor = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeGradientColorTask(this));
					}
					gradientColor = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the direction of the linear gradient
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the direction of the linear gradient when drawn in a node")]
		public LinearGradientMode GradientMode
		{
			get { return gradientMode; }
			set
			{
				if (gradientMode != value)
				{
					if (!Existing)
					{
						gradientMode = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.GradientMode));
					}
					gradientMode = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the shape that frames the node.  
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the Shape object associated with a node")]
		public Shape Shape
		{
			get { return shape; }
			set
			{
				// Shape and Shadow are compared with Equals, so assigning an equal object leaves
				// the current one, and its handlers, in place.
				if (!shape.Equals(value))
				{
					if (!Existing)
					{
						shape = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeShapeTask(this));
					}
					SetShapeInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}
		
		/// <summary>
		/// Gets/sets the Shadow object of the node
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the Shadow object associated with the node")]
		public override Shadow Shadow
		{
			get { return shadow; }
			set
			{
				if (!shadow.Equals(value))
				{
					if (!Existing)
					{
						shadow = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new ItemShadowTask(this));
					}
					SetShadowInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the position of the image (if there is) within the node.
		/// </summary>
		/// <remarks>
		/// <para>A node can be the owner of a picture if there is, vertically or horizontally
		/// placed relatively to the text of the node.
		/// </para>
		/// </remarks>
		[Category("Appearance"),
		Description("Returns/sets the picture position in the node")]
		public ImagePosition ImagePosition
		{
			get { return imagePosition; }
			set
			{
				if (imagePosition != value)
				{
					if (!Existing)
					{
						imagePosition = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.ImagePosition));
					}
					imagePosition = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the autosize style of the node
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the AutoSize style of the node")]
		public AutoSize AutoSize
		{
			get { return autoSize; }
			set
			{
				if (autoSize != value)
				{
					if (!Existing)
					{
						autoSize = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.AutoSize));
					}
					SetAutoSizeInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the alignment of the text of the node
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the alignment style of the text of the node")]
		public Alignment Alignment
		{
			get { return alignment; }
			set
			{
				if (alignment != value)
				{
					if (!Existing)
					{
						alignment = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.Alignment));
					}
					alignment = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the label text of the node can be edited
		/// </summary>
		/// <remarks>
		/// <para>When true, a label node can be edited.  It means that the label text can be changed 
		/// when the label item is double-clicked.  If false, the label text cannot be changed.</para>
		/// </remarks>
		[Category("Behavior"),
		Description("Returns/sets a value indicating whether the label text of the node can be edited")]
		public bool LabelEdit
		{
			get { return labelEdit; }
			set
			{
				if (labelEdit != value)
				{
					if (!Existing)
					{
						labelEdit = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.LabelEdit));
					}
					labelEdit = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets the string trimming of the text in the node
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the string trimming of the text in the node")]
		public StringTrimming Trimming
		{
			get { return trimming; }
			set
			{
				if (trimming != value)
				{
					if (!Existing)
					{
						trimming = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeStyleTask(this, Action.Trimming));
					}
					trimming = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the size of the margin space between the text and the borders of the node in percentage (0..50).
		/// </summary>
		[Category("Appearance"),
		Description("Returns/sets the size of the margins for the text of the node")]
		public Size TextMargin
		{
			get { return textMargin; }
			set
			{
				// The range is checked before the equality test, so an out-of-range value always
				// throws, even when it is unchanged.
				if (value.Width < 0 || value.Width > MaxTextMargin || value.Height < 0 || value.Height > MaxTextMargin)
				{
					throw new AddFlowException(Resources.TextMarginLimits);
				}
				if (textMargin != value)
				{
					if (!Existing)
					{
						textMargin = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeTextMarginTask(this));
					}
					SetTextMarginInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets a value indicating whether the background of the shape must be transparent.
		/// </summary>
		/// <remarks>
		/// <para>When Transparent is set to true, the node has its interior transparent to the graph displayed 
		/// (the background of the area displayed by AddFlow is always visible).  
		/// Otherwise, the node uses its background color defined by the property FillColor to draw itself.</para>
		/// </remarks>
		[Category("Appearance"),
		Description("Determines whether the node is transparent or not")]
		public bool Transparent
		{
			get { return transparent; }
			set
			{
				if (transparent != value)
				{
					if (!Existing)
					{
						transparent = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.Transparent));
					}
					transparent = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether the background of the shape is drawn with a linear gradient.
		/// </summary>
		[Category("Appearance"),
		Description("Determines whether the node is filled with a linear gradient color")]
		public bool Gradient
		{
			get { return gradient; }
			set
			{
				if (gradient != value)
				{
					if (!Existing)
					{
						gradient = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.Gradient));
					}
					gradient = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the node can be horizontally moved or not
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node can be horizontally moved or not")]
		public bool XMoveable
		{
			get { return xMoveable; }
			set
			{
				if (xMoveable != value)
				{
					if (!Existing)
					{
						xMoveable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.XMoveable));
					}
					xMoveable = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether the node is vertically moveable or not
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node can be vertically moved or not")]
		public bool YMoveable
		{
			get { return yMoveable; }
			set
			{
				if (yMoveable != value)
				{
					if (!Existing)
					{
						yMoveable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.YMoveable));
					}
					yMoveable = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether the node is horizontally resizeable or not
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node can be horizontally resized or not")]
		public bool XSizeable
		{
			get { return xSizeable; }
			set
			{
				if (xSizeable != value)
				{
					if (!Existing)
					{
						xSizeable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.XSizeable));
					}
					xSizeable = value;
					InvalidateHandles();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets/sets a value indicating whether the node is vertically resizeable or not
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node can be vertically resized or not")]
		public bool YSizeable
		{
			get { return ySizeable; }
			set
			{
				if (ySizeable != value)
				{
					if (!Existing)
					{
						ySizeable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.YSizeable));
					}
					ySizeable = value;
					InvalidateHandles();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the node accept incoming links
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node accept incoming links")]
		public bool InLinkable
		{
			get { return inLinkable; }
			set
			{
				if (inLinkable != value)
				{
					if (!Existing)
					{
						inLinkable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.InLinkable));
					}
					inLinkable = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the node accept outgoing links or not
		/// </summary>
		[Category("Behavior"),
		Description("Determines whether the node accept outgoing links")]
		public bool OutLinkable
		{
			get { return outLinkable; }
			set
			{
				if (outLinkable != value)
				{
					if (!Existing)
					{
						outLinkable = value;
						return;
					}
					if (af.UndoAllowed)
					{
						af.undo.SubmitTask(new NodeFlagTask(this, Action.OutLinkable));
					}
					outLinkable = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the node is in an editable state
		/// </summary>
		[Category("Behavior"),
		Description("Gets a value indicating whether the node is in an editable state"),
		Browsable(false)]
		public bool IsEditing
		{
			get { return isEditing; }
		}

		#endregion Node attributes

		#region Node collections

		/// <summary>
		/// Returns the links that leave the node
		/// </summary>
		/// <remarks>
		/// <para>OutLinks returns the collection of links that leave the node. 
		/// This collection is the subset of the colleciton Links that
		/// obey the rule in which the node is the origin of the links.  The node is not 
		/// necessarily the destination of the returned links.</para>
		/// </remarks>
		[Category("Data"),
		Description("Returns the collection of links that leave the node"),
		Browsable(false)]
		public LinksCollection OutLinks
		{
			get 
			{ 
				if (!Existing)
				{
					return null;
				}
				// Each call builds a new view over aLinks. Views reflect later link changes, and
				// are null while the node is outside a graph.
				return new LinksCollection(this, LinksCollection.Type.Out);
			}
		}
		
		/// <summary>
		/// Returns the links that come to the node
		/// </summary>
		/// <remarks>
		/// <para>InLinks returns the collection of links that come into the node. 
		/// It is the subset of the colleciton Links where the node is the 
		/// destination of the returned links.  The node is not 
		/// necessarily the origin of the returned links.</para>
		/// </remarks>
		[Category("Data"),
		Description("Returns the collection of links that come to the node"),
		Browsable(false)]
		public LinksCollection InLinks
		{
			get 
			{ 
				if (!Existing)
				{
					return null;
				}
				return new LinksCollection(this, LinksCollection.Type.In);
			}
		}
		
		/// <summary>
		/// Gets the collection of links that leave the node AND come to the node
		/// </summary>
		/// <remarks>
		/// <para>Links returns the collection of links that leave the node 
		/// and that come to the node.</para>
		/// </remarks>
		[Category("Data"),
		Description("Returns the collection of links that come to the node or that leave it"),
		Browsable(false)]
		public LinksCollection Links
		{
			get 
			{ 
				if (!Existing)
				{
					return null;
				}
				return new LinksCollection(this, LinksCollection.Type.InOut); 
			}
		}

		/// <summary>
		/// Returns the collection of items (nodes and links) that belong to the same connected part of the graph as the node
		/// </summary>
		[Category("Data"),
		Description("Returns the collection of items (nodes and links) that belong to the same connected part of the graph as the node"),
		Browsable(false)]
		public List<Item> ConnectedItems
		{
			get 
			{ 
				if (!Existing)
				{
					return null;
				}
				return af.connect.GetConnectedPart(this); 
			}
		}

		/// <summary>
		/// Gets the index of the node in the collection Nodes
		/// </summary>
		[Category("Layout"),
		Description("Returns the position of the node in the Nodes collection")]
		public int Index
		{
			get
			{
				if (!Existing)
				{
					// A node outside a graph reports index 0, not −1.
					return 0;
				}
				return af.nodes.IndexOf(this);
			}
		}

		#endregion Node collections

		#region Node methods

		internal void Move(PointF offset)
		{
			// The old area is invalidated before the move and the new area after it, so both get
			// repainted.
			InvalidateItem();
			InvalidateHandles();

			RectangleF rc = RC;
			// b1 and b2 gate motion per axis. When one is false, that offset component is zeroed
			// before anything is moved.
			if (!b1)
			{
				offset.X = 0;
			}
			if (!b2)
			{
				offset.Y = 0;
			}
			foreach (Link link in aLinks)
			{
				// The link is not being dragged with the node. Only the endpoint attached to this
				// node follows, and only if that end is marked for adjustment.
				if (!link.drag)
				{
					if (this == link.dst)
					{
						if (link.adjustDst)
						{
							link.aptf[link.aptf.Length - 1].X += offset.X;
							link.aptf[link.aptf.Length - 1].Y += offset.Y;
						}
						// Database-style links also carry the inner point next to each end
						// horizontally, so the end segment stays straight.
						if (link.line.style == LineStyle.Database)
						{
							link.aptf[2].X += offset.X;
						}
					}
					if (this == link.org)
					{
						if (link.adjustOrg)
						{
							link.aptf[0].X += offset.X;
							link.aptf[0].Y += offset.Y;
						}
						if (link.line.style == LineStyle.Database)
						{
							link.aptf[1].X += offset.X;
						}
					}
				}
				else if (!link.flag)
				{
					for (int i = 0; i < link.aptf.Length; i++)
					{
						link.aptf[i].X += offset.X;
						link.aptf[i].Y += offset.Y;
					}
					link.flag = true;
				}
			}
			// Links are shifted before the rectangle changes, so AdjustNodeLinks recomputes them
			// against the new position.
			rc.Offset(offset);
			RC = rc;
			AdjustNodeLinks();

			InvalidateItem();
			InvalidateHandles();
		}
		/// <summary>
		/// Determines whether the node is an origin of the link between them
		/// </summary>
		/// <param name="node">The second node that will participate to the link</param>
		/// <returns>True if the node is an origin of the link</returns>
		internal bool IsOriginOf(Node node)
		{
			bool result = false;
			foreach (Link link in aLinks)
			{
				if (link.dst == node && link.org == this)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Determines whether the node is a destination of the link between them
		/// </summary>
		/// <param name="node">The second node that will participate to the link</param>
		/// <returns>True if the node is a destination of the link</returns>
		internal bool IsDestinationOf(Node node)
		{
			bool result = false;
			foreach (Link link in aLinks)
			{
				if (link.org == node && link.dst == this)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the image associated with the node
		/// </summary>
		/// <param name="imageIndex">The index of the image in the ImageList</param>
		/// <returns>
		/// The image or null if the index is not in the limits of the ImageList 
		/// collection that is attached to the control
		/// </returns>
		private Image GetImage(int imageIndex)
		{
			Image image = null;
			// An out-of-range index, including the default −1, yields no image.
			if (imageIndex >= 0 && imageIndex < af.images.Count)
			{
				image = af.images[imageIndex].Image;
			}
			return image;
		}

		internal void AdjustNodeSizeToImage()
		{
			Image image = GetImage(imageIndex);
			if (image == null)
				return;

			SizeF sz = image.Size;

			float drawWidth;
			// A draw width of 0 is converted to one device pixel in world units.
			if (this.drawWidth == 0)
			{
				Graphics grfx = af.CreateGraphics();
				af.CoordinatesDeviceToWorld(grfx);
				drawWidth = AddFlow.DistanceDeviceToWorld(grfx, 1);
				grfx.Dispose();
			}
			else
			{
				drawWidth = this.drawWidth;
			}
			// The pen width is added to both dimensions, so the image fits inside the border.
			sz.Width += drawWidth;
			sz.Height += drawWidth;

			RectangleF rc = this.rc;
			rc.Size = sz;
			this.rc = rc;
		}

		internal void AdjustNodeSizeToText()
		{
			string text = Text;
			if (text != null && text.Length > 0)
			{
				Graphics grfx = af.CreateGraphics();
				af.CoordinatesDeviceToWorld(grfx);
				StringFormat sf = GetFormatDT(alignment);
				SizeF sz = grfx.MeasureString(text, font, new PointF(0, 0), sf);

				float drawWidth;
				if (this.drawWidth == 0)
				{
					drawWidth = AddFlow.DistanceDeviceToWorld(grfx, 1);
				}
				else
				{
					drawWidth = this.drawWidth;
				}
				sz.Width += drawWidth;
				sz.Height += drawWidth;
				RectangleF rc = new RectangleF(RC.Location, sz);
				float textMarginX;
				if (textMargin.Width < MaxTextMargin)
				{
					// The margin is a percentage of the final width, and the final width includes
					// both margins. So it is solved from the measured width w as m·w/(100−2m). For
					// example, with w=80 and m=10 this gives 10, the node becomes 100 wide, and 10
					// is exactly 10% of 100.
					textMarginX = textMargin.Width * rc.Width / (100 - (2 * textMargin.Width));
				}
				else
				{
					// At m=50 the denominator above would be zero, so the margin falls back to
					// half the measured width. The TextMargin setter never lets m go above 50.
					textMarginX = rc.Width / 2;
				}
				float textMarginY;
				if (textMargin.Height < MaxTextMargin)
				{
					// This is the same solve as for the width. With h=20 and m=25, the margin is
					// 25·20/50=10, the node height is 40, and 10 is 25% of 40.
					textMarginY = textMargin.Height * rc.Height / (100 - (2 * textMargin.Height));
				}
				else
				{
					textMarginY = rc.Height / 2;
				}
				rc.Width += 2 * textMarginX;
				rc.Height += 2 * textMarginY;
				grfx.Dispose();
				this.rc = rc;
			}
		}

		internal void AdjustNodeSizeToTextHorz()
		{
			string text = Text;
			if (text != null && text.Length > 0)
			{
				Graphics grfx = af.CreateGraphics();
				af.CoordinatesDeviceToWorld(grfx);
				StringFormat sf = GetFormatDT(alignment);
				SizeF sz = grfx.MeasureString(text, font, new PointF(0, 0), sf);

				float drawWidth;
				if (this.drawWidth == 0)
				{
					drawWidth = AddFlow.DistanceDeviceToWorld(grfx, 1);
				}
				else
				{
					drawWidth = this.drawWidth;
				}
				sz.Width += drawWidth;
				sz.Height += drawWidth;
				RectangleF rc = new RectangleF(RC.Location, sz);
				float textMarginX;
				if (textMargin.Width < MaxTextMargin)
				{
					// This has the same margin solve as AdjustNodeSizeToText, but only the width
					// is stored at the end. Location and height keep their current values.
					textMarginX = textMargin.Width * rc.Width / (100 - (2 * textMargin.Width));
				}
				else
				{
					textMarginX = rc.Width / 2;
				}
				float textMarginY;
				if (textMargin.Height < MaxTextMargin)
				{
					textMarginY = textMargin.Height * rc.Height / (100 - (2 * textMargin.Height));
				}
				else
				{
					textMarginY = rc.Height / 2;
				}
				rc.Width += 2 * textMarginX;
				rc.Height += 2 * textMarginY;
				grfx.Dispose();
				this.rc.Width = rc.Width;
			}
		}

		internal void AdjustNodeSizeToTextVert()
		{
			string text = Text;
			if (text != null && text.Length > 0)
			{
				Graphics grfx = af.CreateGraphics();
				af.CoordinatesDeviceToWorld(grfx);
				// The current width stays fixed. Text is wrapped to it, and only the height is
				// derived and stored at the end.
				RectangleF rcText = RC;

				float drawWidth;
				if (this.drawWidth == 0)
				{
					drawWidth = AddFlow.DistanceDeviceToWorld(grfx, 1);
				}
				else
				{
					drawWidth = this.drawWidth;
				}
				rcText.Inflate(-drawWidth / 2 , -drawWidth / 2);

				// Here the margin is a plain percentage of the current node size, because the
				// width is not being solved for.
				float textMarginX = textMargin.Width * RC.Width / 100;
				float textMarginY = textMargin.Height * RC.Height / 100;
				rcText.Inflate(-textMarginX, -textMarginY);
				StringFormat sf = GetFormatDT(alignment);
				// The wrap width is truncated to an int, so one unit is added to avoid wrapping
				// text that fits within a fraction of a unit.
				SizeF szText = grfx.MeasureString(text, font, (int) rcText.Size.Width + 1, sf);
				float h = szText.Height;
				switch (alignment)
				{
					case Alignment.LeftJustifyMIDDLE:
					case Alignment.RightJustifyMIDDLE:
					case Alignment.CenterMIDDLE:
						rcText.Y = Math.Max((rcText.Top + rcText.Bottom - h) / 2, rcText.Top);
						rcText.Height = h;
						break;
					case Alignment.LeftJustifyBOTTOM:
					case Alignment.RightJustifyBOTTOM:
					case Alignment.CenterBOTTOM:
						rcText.Y = Math.Max(rcText.Bottom - h, rcText.Top);
						rcText.Height = h;
						break;
				}

				rcText.Width += drawWidth;
				rcText.Height += drawWidth;

				float textMarginX2;
				if (textMargin.Width < MaxTextMargin)
				{
					// This back-solves the margin around the measured text height, as in
					// AdjustNodeSizeToText, so the stored height keeps the requested percentage.
					textMarginX2 = textMargin.Width * rcText.Width / (100 - (2 * textMargin.Width));
				}
				else
				{
					textMarginX2 = rcText.Width / 2;
				}
				float textMarginY2;
				if (textMargin.Height < MaxTextMargin)
				{
					textMarginY2 = textMargin.Height * rcText.Height / (100 - (2 * textMargin.Height));
				}
				else
				{
					textMarginY2 = rcText.Height / 2;
				}
				rcText.Width += 2 * textMarginX2;
				rcText.Height += 2 * textMarginY2;
				grfx.Dispose();
				rc.Height = rcText.Height;
			}
		}

		/// <summary>
		/// Builds a StringFormat object depending on the type of alignment used to draw the text
		/// </summary>
		/// <param name="alignment">The alignment</param>
		/// <returns>
		/// The StringFormat object (the caller is responsible for disposing it after use)
		/// </returns>
		private StringFormat GetFormatDT(Alignment alignment)
		{
			StringFormat sf = new StringFormat();
			switch (alignment)
			{
				case Alignment.LeftJustifyTOP:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case Alignment.LeftJustifyMIDDLE:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case Alignment.LeftJustifyBOTTOM:
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case Alignment.RightJustifyTOP:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case Alignment.RightJustifyMIDDLE:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case Alignment.RightJustifyBOTTOM:
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Far;
					break;
				case Alignment.CenterTOP:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Near;
					break;
				case Alignment.CenterMIDDLE:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					break;
				case Alignment.CenterBOTTOM:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Far;
					break;
				default:
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					break;
			}
			sf.Trimming = this.trimming;
			return sf;
		}

		internal void Draw(Graphics grfx, RectangleF rect, bool drawContents)
		{
			// An owner-drawn node lets the control choose which parts to draw. Otherwise every
			// part is drawn.
			NodeDrawFlags flags = ownerDraw ? af.GetNodeDrawFlags(grfx, this) : NodeDrawFlags.Fill | NodeDrawFlags.Shape | NodeDrawFlags.Shadow | NodeDrawFlags.Image | NodeDrawFlags.Text;
			if (flags == NodeDrawFlags.None)
			{
				return;
			}

			GraphicsPath gpath = shape.GetPathOfShape(rect);
			if (drawContents)
			{
				if ((flags & NodeDrawFlags.Shadow) == NodeDrawFlags.Shadow)
				{
					if (shadow.style != ShadowStyle.None && !transparent)
					{
						if (shape.style != ShapeStyle.Custom || shape.customGraphicsPath != null)
						{
							// When the shape is not filled, the shape area is clipped out, so the
							// shadow does not show through the unfilled interior.
							if ((flags & NodeDrawFlags.Fill) != NodeDrawFlags.Fill)
							{
								GraphicsState gs = grfx.Save();
								grfx.SetClip(new Region(gpath), CombineMode.Exclude);
								shadow.Draw(grfx, gpath, true, 0.0f);
								grfx.Restore(gs);
							}
							else
							{
								shadow.Draw(grfx, gpath, true, 0.0f);
							}
						}
					}
				}
			}

			// fill the shape with the background color
			if ((flags & NodeDrawFlags.Fill) == NodeDrawFlags.Fill)
			{
				if (gpath != null)
				{
					if (shape.style != ShapeStyle.Custom || shape.customGraphicsPath != null)
					{
						if (transparent)
						{
							grfx.FillPath(Brushes.Transparent, gpath);
						}
						else
						{
							if (!gradient)
							{
								using (Brush brush = new SolidBrush(fillColor))
									grfx.FillPath(brush, gpath);
							}
							else
							{
								if (!rect.IsEmpty)
								{
									LinearGradientBrush lgb = new LinearGradientBrush(rect, fillColor, gradientColor, gradientMode);
									grfx.FillPath(lgb, gpath);
									lgb.Dispose();
								}
							}
						}
					}
				}
			}

			// draw the shape with a thick pen
			float drawWidth = this.drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(grfx, 1) : this.drawWidth;

			if ((flags & NodeDrawFlags.Shape) == NodeDrawFlags.Shape)
			{
				if (gpath != null)
				{
					Pen pen = new Pen(drawColor);
					// Contours, drawn without contents, always use a 1-unit pen.
					pen.Width = drawContents ? drawWidth : 1;
					pen.DashStyle = this.dashStyle;
					switch (shape.style)
					{
						case ShapeStyle.RectEdgeBump:
						case ShapeStyle.RectEdgeEtched:
						case ShapeStyle.RectEdgeRaised:
						case ShapeStyle.RectEdgeSunken:
							Rectangle rc = Rectangle.Round(rect);
							rc = AddFlow.RectWorldToDevice(grfx, rc);
							Border3DStyle dstyle = Border3DStyle.Bump;
							switch (shape.style)
							{
								case ShapeStyle.RectEdgeBump:
									dstyle = Border3DStyle.Bump;
									break;
								case ShapeStyle.RectEdgeEtched:
									dstyle = Border3DStyle.Etched;
									break;
								case ShapeStyle.RectEdgeRaised:
									dstyle = Border3DStyle.Raised;
									break;
								case ShapeStyle.RectEdgeSunken:
									dstyle = Border3DStyle.Sunken;
									break;
							}
							// The 3D borders are drawn in device coordinates, so the transform is
							// switched for the call and then restored to world coordinates.
							af.CoordinatesWorldToDevice(grfx);
							ControlPaint.DrawBorder3D(grfx, rc, dstyle);
							af.CoordinatesDeviceToWorld(grfx);
							break;
						default:
							grfx.DrawPath(pen, gpath);
							break;
					}
					pen.Dispose();
				}
			}

			if (drawContents)
			{
				DrawContent(grfx, flags);
			}
		}

		internal override void Draw(Graphics grfx)
		{
			Draw(grfx, RC, true);
		}

		internal override void DrawContour(Graphics grfx, Zoom zoom)
		{
			// The contour rectangle is scaled by the zoom on each axis.
			RectangleF rc = new RectangleF(RC.X * zoom.X, RC.Y * zoom.Y, RC.Width * zoom.X, RC.Height * zoom.Y);
			Draw(grfx, rc, false);
		}

		internal void DrawContent(Graphics grfx, NodeDrawFlags flags)
		{
			string text = Text;
			bool textIsOK = text != null && text.Length > 0;
			textIsOK &= ((flags & NodeDrawFlags.Text) == NodeDrawFlags.Text);
			Image image = GetImage(imageIndex);
			bool imageIsOK = image != null && ((flags & NodeDrawFlags.Image) == NodeDrawFlags.Image);
			// This returns when there is neither text nor image to draw, or the flags exclude
			// both.
			if (!(textIsOK || imageIsOK))
				return;

			RectangleF rcClip = RC;
			float drawWidth = this.drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(grfx, 1) : this.drawWidth;
			// Contents are clipped inside half the pen width, so they never paint over the border.
			rcClip.Inflate(-drawWidth / 2, -drawWidth / 2);

			RectangleF rcText = RectangleF.Empty;
			RectangleF rcImage = RectangleF.Empty;

			if (imageIsOK && textIsOK)
			{
				GetTextAndImageRectangles(grfx, ref rcText, ref rcImage, rcClip, text, image);
			}
			else
			{
				if (imageIsOK)
				{
					rcImage = GetImageRectangle(grfx, rcClip, image);
				}
				else
				{
					if (textIsOK)
					{
						rcText = GetTextRectangle(grfx, rcClip, text);
					}
				}
			}

			GraphicsState gs = grfx.Save();
			grfx.SetClip(rcClip);
			if (imageIsOK)
			{
				if (rcImage.Width > 0 && rcImage.Height > 0)
				{
					// With one-pixel units the image rectangle is rounded, so the image is drawn
					// at exact pixel positions.
					if (af.IsOnePixelUnit)
					{
						grfx.DrawImage(image, Rectangle.Round(rcImage));
					}
					else
					{
                        grfx.DrawImage(image, rcImage);
					}
				}
			}
			if (textIsOK)
			{
				StringFormat sf = GetFormatDT(alignment);
				if (sf.Trimming != StringTrimming.None)
				{
					// With trimming on, the text box is cut down to a whole number of lines, so a
					// partial line is trimmed rather than clipped. For example, 50/16 gives 3
					// lines, which is 48.
					float lineHeight = font.GetHeight(grfx);
					rcText.Height = ((int)(rcText.Height / lineHeight)) * lineHeight;
				}
				grfx.DrawString(text, font, new SolidBrush(textColor), rcText, sf);
			}
			grfx.Restore(gs);
		}

		internal void GetTextAndImageRectangles(Graphics grfx, ref RectangleF rcText, ref RectangleF rcImage, RectangleF rcClip, string text, Image image)
		{
			rcText = rcClip;
			rcImage = rcClip;

			float textMarginX = textMargin.Width * RC.Width / 100;
			float textMarginY = textMargin.Height * RC.Height / 100;

			rcText.Inflate(-textMarginX, -textMarginY);

			StringFormat sf = GetFormatDT(alignment);
			SizeF szText = grfx.MeasureString(text, font, rcText.Size, sf);
			float h = szText.Height;

			switch (autoSize)
			{
				case AutoSize.None:
				case AutoSize.NodeToText:
				case AutoSize.NodeToTextHorz:
				case AutoSize.NodeToTextVert:
					SizeF szImage = new SizeF(image.Size.Width, image.Size.Height);
					// The image size is converted from pixels to page units, so the image keeps
					// its pixel size on screen.
					szImage = AddFlow.SizeDeviceToPage(grfx, szImage);
					rcImage.Width = szImage.Width;
					rcImage.Height = szImage.Height;
					switch (imagePosition)
					{
						case ImagePosition.LeftTop:
							break;
						case ImagePosition.Custom:
							// For Custom, imageLocation is an offset from the node's top-left
							// corner, not an absolute position.
							rcImage.X = imageLocation.X + RC.Left;
							rcImage.Y = imageLocation.Y + RC.Top;
							break;
						case ImagePosition.RelativeToText:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							// For RelativeToText, the image is centred above the text block. Half
							// the text height is subtracted, then the result is clamped inside the
							// clip area.
							rcImage.Y += rcClip.Height / 2 - h / 2 - rcImage.Height / 2;
							rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcClip.Top), rcClip.Bottom);
							break;
						case ImagePosition.LeftMiddle:
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.LeftBottom:
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
						case ImagePosition.RightTop:
							rcImage.X += rcClip.Width - rcImage.Width;
							break;
						case ImagePosition.RightMiddle:
							rcImage.X += rcClip.Width - rcImage.Width;
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.RightBottom:
							rcImage.X += rcClip.Width - rcImage.Width;
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
						case ImagePosition.CenterTop:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							break;
						case ImagePosition.CenterMiddle:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.CenterBottom:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
					}
					break;
			}

			switch (alignment)
			{
				case Alignment.LeftJustifyTOP:
				case Alignment.RightJustifyTOP:
				case Alignment.CenterTOP:
					if (autoSize == AutoSize.None && imagePosition == ImagePosition.RelativeToText)
					{
						// For top-aligned text, a relative image is pushed below the first block
						// of text and kept within the text area.
						rcImage.Y += h;
						rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcText.Top), rcText.Bottom);
					}
					break;
				case Alignment.LeftJustifyMIDDLE:
				case Alignment.RightJustifyMIDDLE:
				case Alignment.CenterMIDDLE:
					// For middle alignment, the text moves down by half the image height, so the
					// image and text are centred together.
					float dy = autoSize == AutoSize.None && imagePosition == ImagePosition.RelativeToText ? rcImage.Height : 0;
					rcText.Y = Math.Max((rcText.Top + rcText.Bottom - h + dy) / 2, rcText.Top);
					rcText.Height = h;
					break;
				case Alignment.LeftJustifyBOTTOM:
				case Alignment.RightJustifyBOTTOM:
				case Alignment.CenterBOTTOM:
					rcText.Y = Math.Max(rcText.Bottom - h, rcText.Top);
					rcText.Height = h;
					break;
			}
		}

		internal RectangleF GetTextRectangle(Graphics grfx, RectangleF rcClip, string text)
		{
			RectangleF rcText = rcClip;
			float textMarginX = textMargin.Width * RC.Width / 100;
			float textMarginY = textMargin.Height * RC.Height / 100;
			rcText.Inflate(-textMarginX, -textMarginY);

			StringFormat sf = GetFormatDT(alignment);
			SizeF szText = grfx.MeasureString(text, font, rcText.Size, sf);
			float h = szText.Height;

			switch (alignment)
			{
				case Alignment.LeftJustifyMIDDLE:
				case Alignment.RightJustifyMIDDLE:
				case Alignment.CenterMIDDLE:
					// The text is centred vertically, but never placed above the top of the text
					// area when it is taller than the area.
					rcText.Y = Math.Max((rcText.Top + rcText.Bottom - h) / 2, rcText.Top);
					rcText.Height = h;
					break;
				case Alignment.LeftJustifyBOTTOM:
				case Alignment.RightJustifyBOTTOM:
				case Alignment.CenterBOTTOM:
					rcText.Y = Math.Max(rcText.Bottom - h, rcText.Top);
					rcText.Height = h;
					break;
			}

			return rcText;
		}

		internal RectangleF GetImageRectangle(Graphics grfx, RectangleF rcClip, Image image)
		{
			RectangleF rcImage = rcClip;

			switch (autoSize)
			{
				case AutoSize.None:
				case AutoSize.NodeToText:
				case AutoSize.NodeToTextHorz:
				case AutoSize.NodeToTextVert:
					SizeF szImage = new SizeF(image.Size.Width, image.Size.Height);
					szImage = AddFlow.SizeDeviceToPage(grfx, szImage);
					rcImage.Width = szImage.Width;
					rcImage.Height = szImage.Height;
					switch (imagePosition)
					{
						case ImagePosition.LeftTop:
							break;
						case ImagePosition.Custom:
							rcImage.X = imageLocation.X + RC.Left;
							rcImage.Y = imageLocation.Y + RC.Top;
							break;
						case ImagePosition.RelativeToText:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							rcImage.Y = Math.Min(Math.Max(rcImage.Y, rcClip.Top), rcClip.Bottom);
							break;
						case ImagePosition.LeftMiddle:
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.LeftBottom:
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
						case ImagePosition.RightTop:
							rcImage.X += rcClip.Width - rcImage.Width;
							break;
						case ImagePosition.RightMiddle:
							rcImage.X += rcClip.Width - rcImage.Width;
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.RightBottom:
							rcImage.X += rcClip.Width - rcImage.Width;
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
						case ImagePosition.CenterTop:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							break;
						case ImagePosition.CenterMiddle:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							rcImage.Y += rcClip.Height / 2 - rcImage.Height / 2;
							break;
						case ImagePosition.CenterBottom:
							rcImage.X += rcClip.Width / 2 - rcImage.Width / 2;
							rcImage.Y += rcClip.Height - rcImage.Height;
							break;
					}
					break;
			}

			return rcImage;
		}

		/// <summary>
		/// Deletes a set of links of the node
		/// </summary>
		/// <param name="type">The kind of links to delete</param>
		internal void DeleteLinks(LinksCollection.Type type)
		{
			// The removals are grouped into one undo action only when no group is already open.
			// Inside a caller's group, they join that group.
			bool groupStarted = af.undo.CanUndoRedo && !af.undo.IsCurrentActionGroup();
			if (groupStarted)
			{
				af.undo.BeginActionInternal(Action.ClearNodes);
			}

			// A reflexive link keeps the flag of an earlier walk, so the flags are cleared first.
			foreach (Link link in aLinks)
				link.flag = false;
			// The walk runs backward because entries may leave aLinks as links are removed. Going
			// from the end keeps the indexes still to be visited valid.
			for (int i = aLinks.Count - 1; i >= 0; i--)
			{
				Link link = aLinks[i] as Link;
				// A reflexive link appears twice in aLinks. The first occurrence sets flag and is
				// skipped, and the second is the one removed, so the link is removed once.
				if (link.Reflexive && !link.flag)
				{
					link.flag = true;
					continue;
				}
				switch (type)
				{
					case LinksCollection.Type.InOut:
						af.RemoveLinkInt(link);
						break;
					case LinksCollection.Type.Out:
						if (link.org == this)
							af.RemoveLinkInt(link);
						break;
					case LinksCollection.Type.In:
						if (link.dst == this)
							af.RemoveLinkInt(link);
						break;
				}
			}

			if (groupStarted)
			{
				af.undo.EndActionInternal();
				af.IncrementChangedFlag(1);
			}
		}

		internal void AdjustNodeLinks()
		{
			foreach (Link link in aLinks)
			{
				link.Adjust(this);
				link.CalcRect();
			}
		}

		internal RectangleF GetRectShadow()
		{
			RectangleF rc = RC;
			if (shadow.style != ShadowStyle.None)
			{
				// The shadow rectangle is the node grown by the shadow size. For left or top
				// shadows, it is also shifted back so it covers the offset side.
				rc.Width = rc.Width + shadow.Size.Width;
				rc.Height = rc.Height + shadow.Size.Height;
				switch (shadow.style)
				{
					case ShadowStyle.RightBottom:
						break;
					case ShadowStyle.RightTop:
						rc.Y = rc.Y - shadow.Size.Height;
						break;
					case ShadowStyle.LeftTop:
						rc.X = rc.X - shadow.Size.Width;
						rc.Y = rc.Y - shadow.Size.Height;
						break;
					case ShadowStyle.LeftBottom:
						rc.X = rc.X - shadow.Size.Width;
						break;
				}
			}
			return rc;
		}

		/// <summary>
		/// Invalidates the rectangular area containing the node, its shadow and
		/// its links
		/// </summary>
		internal override void InvalidateItem()
		{
			// Nothing is invalidated while repainting is suspended (repaint not 0), or when the
			// node is not in a graph.
			if (!Existing || af.repaint != 0)
			{
				return;
			}
			RectangleF rc;
			Graphics g = af.CreateGraphics();
			af.CoordinatesDeviceToWorld(g);

			foreach (Link link in this.aLinks)
			{
				rc = link.RC;
				rc = AddFlow.RectWorldToDevice(g, rc);
				float drawWidth = link.drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(g, 1) : link.drawWidth;
				// The area is inflated by the pen width and the grab size, so borders and
				// selection handles are repainted too.
				rc.Inflate(drawWidth, drawWidth);
				rc.Inflate(af.selGrabSize, af.selGrabSize);
				af.Invalidate(Rectangle.Round(rc));
			}
			rc = GetRectShadow();
			rc = AddFlow.RectWorldToDevice(g, rc);
			float drawWidth2 = this.drawWidth == 0 ? AddFlow.DistanceDeviceToWorld(g, 1) : this.drawWidth;
			rc.Inflate(drawWidth2, drawWidth2);
			rc.Inflate(af.selGrabSize, af.selGrabSize);
			af.Invalidate(Rectangle.Round(rc));

			g.Dispose();
		}

		/// <summary>
		/// Invalidates the area containing the handles if there are any
		/// </summary>
		internal override void InvalidateHandles()
		{
			// Nodes that cannot be selected never show handles, so there is nothing to repaint.
			if (!Existing || af.repaint != 0 || selectable == false)
			{
				return;
			}
			Graphics g = af.CreateGraphics();
			af.CoordinatesDeviceToWorld(g);
			RectangleF rc = RC;
			rc = AddFlow.RectWorldToDevice(g, rc);
			// Two extra units beyond the grab size cover the handles' own outline.
			SizeF sz = new SizeF(af.selGrabSize + 2, af.selGrabSize + 2);
			rc.Inflate(sz);
			af.Invalidate(Rectangle.Round(rc));
			g.Dispose();
		}

		internal PointF[] GetHandlePoints(Graphics grfx)
		{
			SizeF szgrab = new SizeF(af.selGrabSize, af.selGrabSize);
			szgrab = AddFlow.SizeDeviceToWorld(grfx, szgrab);
			// make room for handles (on the border's perimeter)
			PointF[] aptf = new PointF[9];
			RectangleF r = RC;
			// The rectangle is inflated by half a grab size, so the handles straddle the border
			// instead of covering the node.
			r.Inflate(szgrab.Width / 2, szgrab.Height / 2);

			aptf[0].X = r.Left;
			aptf[0].Y = r.Top;

			aptf[1].X = (r.Left + r.Right) / 2;
			aptf[1].Y = r.Top;

			aptf[2].X = r.Right;
			aptf[2].Y = r.Top;

			aptf[3].X = r.Left;
			aptf[3].Y = (r.Top + r.Bottom) / 2;

			aptf[4].X = r.Right;
			aptf[4].Y = (r.Top + r.Bottom) / 2;

			aptf[5].X = r.Left;
			aptf[5].Y = r.Bottom;

			aptf[6].X = (r.Left + r.Right) / 2;
			aptf[6].Y = r.Bottom;

			aptf[7].X = r.Right;
			aptf[7].Y = r.Bottom;

			aptf[8].X = (r.Left + r.Right) / 2;
			aptf[8].Y = (r.Top + r.Bottom) / 2;

			// The returned points are in device coordinates (converted by the control, as
			// libgdiplus has no Graphics.TransformPoints).
			AddFlow.TransformPoints(grfx, aptf, false);
			return aptf;
		}

		internal void DrawSelectionFrame(Graphics grfx)
		{
			Rectangle rcDevice = Rectangle.Round(AddFlow.RectWorldToDevice(grfx, rc));
			Rectangle rcDevice2 = new Rectangle(rcDevice.Location, rcDevice.Size);
			rcDevice2.Inflate(af.selGrabSize, af.selGrabSize);

			af.CoordinatesWorldToDevice(grfx);
			ControlPaint.DrawSelectionFrame(grfx, false, rcDevice2, rcDevice, af.BackColor);
			af.CoordinatesDeviceToWorld(grfx);
		}

		internal void DrawChildFrame(Graphics grfx)
		{
			Rectangle rcDevice = Rectangle.Round(AddFlow.RectWorldToDevice(grfx, rc));

			af.CoordinatesWorldToDevice(grfx);
			ControlPaint.DrawVisualStyleBorder(grfx, rcDevice);
			af.CoordinatesDeviceToWorld(grfx);
		}

		internal bool HitTest(PointF pt)
		{
			return shape.HitTest(pt, rc);
		}

		/// <summary>
		/// Copies the properties of another node to this node
		/// </summary>
		/// <param name="node">The node to copy properties</param>
		internal void CloneProperties(Node node)
		{
			// copy the properties
			rc = node.RC;
			hidden = node.hidden;
			transparent = node.transparent;
			gradient = node.gradient;
			labelEdit = node.labelEdit;
			// The shape and shadow are cloned, so the two nodes do not share mutable objects. No
			// handlers are attached here.
			shape = (Shape) node.shape.Clone();
			shadow = (Shadow) node.shadow.Clone();
			dashStyle = node.dashStyle;
			drawWidth = node.drawWidth;
			autoSize = node.autoSize;
			alignment = node.alignment;
			imagePosition = node.imagePosition;

			trimming = node.trimming;
			drawColor = node.drawColor;
			textColor = node.textColor;
			fillColor = node.fillColor;
			gradientColor = node.gradientColor;
			gradientMode = node.gradientMode;
			font = node.font;
			text = node.text;
			tooltip = node.tooltip;
			url = node.url;

			tag = node.tag;

			imageIndex = node.imageIndex;
			imageLocation = node.imageLocation;

			xMoveable = node.xMoveable;
			yMoveable = node.yMoveable;
			xSizeable = node.xSizeable;
			ySizeable = node.ySizeable;
			inLinkable = node.inLinkable;
			outLinkable = node.outLinkable;
			selectable = node.selectable;
			logical = node.logical;

			highlightChildren = node.highlightChildren;
			removeChildren = node.removeChildren;

			textMargin = node.textMargin;
		}

		private void SetRectInt(RectangleF rc)
		{
			InvalidateItem();
			InvalidateHandles();

			// The deltas are taken before rc is replaced. They decide whether the graph bounds can
			// grow incrementally or must be recomputed.
			float dL = rc.Left - RC.Left;
			float dT = rc.Top - RC.Top;
			float dW = rc.Width - RC.Width;
			float dH = rc.Height - RC.Height;
			this.rc = rc;
			// Autosize may override the size just set, so the links are adjusted after it.
			AdjustNodeSize();
			AdjustNodeLinks();

			InvalidateItem();
			InvalidateHandles();

			if ((dL > 0 && RC.Right > af.GraphRect.Right) || (dT > 0 && RC.Bottom > af.GraphRect.Bottom) ||
				(dW > 0 && RC.Right > af.GraphRect.Right) || (dH > 0 && RC.Bottom > af.GraphRect.Bottom))
			{
				// Growth only needs the graph extended to cover the node and its shadow.
				af.UpdateRect2(GetRectShadow());
			}
			else if ((dL < 0 && RC.Right - dL >= af.GraphRect.Right) || (dT < 0 && RC.Bottom - dT >= af.GraphRect.Bottom) ||
				(dW < 0 && RC.Right - dW >= af.GraphRect.Right) || (dH < 0 && RC.Bottom - dH >= af.GraphRect.Bottom))
			{
				af.UpdateRect();
			}
		}

		internal void SetLocationInt(PointF location)
		{
			InvalidateItem();
			InvalidateHandles();

			float dL = location.X - RC.Left;
			float dT = location.Y - RC.Top;
			RectangleF rc = RC;
			rc.Location = location;
			RC = rc;
			AdjustNodeSize();
			AdjustNodeLinks();

			InvalidateItem();
			InvalidateHandles();

			if ((dL > 0 && RC.Right > af.GraphRect.Right) || (dT > 0 && RC.Bottom > af.GraphRect.Bottom))
			{
				af.UpdateRect2(GetRectShadow());
			}
			else if ((dL < 0 && RC.Right - dL >= af.GraphRect.Right) || (dT < 0 && RC.Bottom - dT >= af.GraphRect.Bottom))
			{
				af.UpdateRect();
			}
		}

		private void SetSizeInt(SizeF size)
		{
			// The deltas are taken before the size changes.
			float dW = size.Width - RC.Width;
			float dH = size.Height - RC.Height;

			InvalidateItem();
			InvalidateHandles();

			RectangleF rc = RC;
			rc.Size = size;
            RC = rc;
			AdjustNodeSize();
			AdjustNodeLinks();

			InvalidateItem();
			InvalidateHandles();

			if ((dW > 0 && RC.Right > af.GraphRect.Right) || (dH > 0 && RC.Bottom > af.GraphRect.Bottom))
			{
				af.UpdateRect2(GetRectShadow());
			}
			else if ((dW < 0 && RC.Right - dW >= af.GraphRect.Right) || (dH < 0 && RC.Bottom - dH >= af.GraphRect.Bottom))
			{
				af.UpdateRect();
			}
		}

		internal override void SetFontInt(Font newValue)
		{
			InvalidateItem();
			InvalidateHandles();
			font = newValue;
			if (autoSize == AutoSize.NodeToText || autoSize == AutoSize.NodeToTextHorz || autoSize == AutoSize.NodeToTextVert)
			{
				switch (autoSize)
				{
					case AutoSize.NodeToText:
						AdjustNodeSizeToText();
						break;
					case AutoSize.NodeToTextHorz:
						AdjustNodeSizeToTextHorz();
						break;
					case AutoSize.NodeToTextVert:
						AdjustNodeSizeToTextVert();
						break;
				}

				AdjustNodeLinks();
				af.UpdateRect();
			}
			InvalidateItem();
			InvalidateHandles();
		}

		internal override void SetDrawWidthInt(int newValue)
		{
			drawWidth = newValue;

			InvalidateItem();
			InvalidateHandles();

			// The pen width enters every autosize computation except ImageToNode, so the node is
			// resized again when it changes.
			if (autoSize != AutoSize.None && autoSize != AutoSize.ImageToNode)
			{
				AdjustNodeSize();
				AdjustNodeLinks();
				InvalidateItem();
				InvalidateHandles();
				af.UpdateRect();
			}
		}

		internal void AdjustNodeSize()
		{
			switch (autoSize)
			{
				case AutoSize.NodeToImage:
					AdjustNodeSizeToImage();
					break;
				case AutoSize.NodeToText:
					AdjustNodeSizeToText();
					break;
				case AutoSize.NodeToTextHorz:
					AdjustNodeSizeToTextHorz();
					break;
				case AutoSize.NodeToTextVert:
					AdjustNodeSizeToTextVert();
					break;
			}
		}

		internal override void SetDashStyleInt(DashStyle newValue)
		{
			dashStyle = newValue;
			InvalidateItem();
			InvalidateHandles();

			if (autoSize != AutoSize.None && autoSize != AutoSize.ImageToNode)
			{
				AdjustNodeSize();
				AdjustNodeLinks();
				InvalidateItem();
				InvalidateHandles();
				af.UpdateRect();
			}
		}

		internal void SetTextInt(string newValue)
		{
			text = newValue;
			InvalidateItem();

			if (autoSize == AutoSize.NodeToText || autoSize == AutoSize.NodeToTextHorz || autoSize == AutoSize.NodeToTextVert)
			{
				switch (autoSize)
				{
					case AutoSize.NodeToText:
						AdjustNodeSizeToText();
						break;
					case AutoSize.NodeToTextHorz:
						AdjustNodeSizeToTextHorz();
						break;
					case AutoSize.NodeToTextVert:
						AdjustNodeSizeToTextVert();
						break;
				}
				AdjustNodeLinks();
				InvalidateItem();
				InvalidateHandles();
				// Links are adjusted both before and after invalidation.
				AdjustNodeLinks();
			}
		}

		/// <summary>
		/// A null shadow is ignored and the current shadow is kept.
		/// </summary>
		internal override void SetShadowInt(Shadow newValue)
		{
			if (newValue == null)
			{
				return;
			}

			RectangleF rcShadow1 = GetRectShadow();
			shadow = newValue;
			// The handlers are attached to the new object, so in-place edits to it are also
			// recorded for undo and repainted.
			shadow.BeforeChange += new Shadow.BeforeChangeEventHandler(shadow_BeforeChange);
			shadow.AfterChange += new Shadow.AfterChangeEventHandler(shadow_AfterChange);
			InvalidateItem();
			RectangleF rcShadow2 = GetRectShadow();

			float dL = rcShadow2.Left - rcShadow1.Left;
			float dT = rcShadow2.Top - rcShadow1.Top;
			float dW = rcShadow2.Width - rcShadow1.Width;
			float dH = rcShadow2.Height - rcShadow1.Height;
			if ((dL > 0 && rcShadow2.Right > af.GraphRect.Right) || (dT > 0 && rcShadow2.Bottom > af.GraphRect.Bottom) ||
				(dW > 0 && rcShadow2.Right > af.GraphRect.Right) || (dH > 0 && rcShadow2.Bottom > af.GraphRect.Bottom))
			{
				af.UpdateRect2(rcShadow2);
			}
			else if ((dL < 0 && rcShadow2.Right - dL >= af.GraphRect.Right) || (dT < 0 && rcShadow2.Bottom - dT >= af.GraphRect.Bottom) ||
				(dW < 0 && rcShadow2.Right - dW >= af.GraphRect.Right) || (dH < 0 && rcShadow2.Bottom - dH >= af.GraphRect.Bottom))
			{
				af.UpdateRect();
			}
		}

		internal void SetShapeInt(Shape newValue)
		{
			if (newValue == null)
			{
				return;
			}

			// A null shape is ignored. Otherwise the links are adjusted, because their attachment
			// points depend on the outline.
			shape = newValue;
			shape.BeforeChange += new Shape.BeforeChangeEventHandler(shape_BeforeChange);
			shape.AfterChange += new Shape.AfterChangeEventHandler(shape_AfterChange);

			AdjustNodeLinks();
			InvalidateItem();
		}

		internal void SetAutoSizeInt(AutoSize newValue)
		{
			autoSize = newValue;

			InvalidateItem();
			InvalidateHandles();

			if (autoSize != AutoSize.None && autoSize != AutoSize.ImageToNode)
			{
				AdjustNodeSize();
				AdjustNodeLinks();
				InvalidateItem();
				InvalidateHandles();
			}
			// This always recomputes the graph bounds, because switching autosize off or on can
			// change the node size.
			af.UpdateRect();
		}

		internal void SetTextMarginInt(Size newValue)
		{
			textMargin = newValue;
			InvalidateItem();

			if (autoSize == AutoSize.NodeToText || autoSize == AutoSize.NodeToTextHorz || autoSize == AutoSize.NodeToTextVert)
			{
				switch (autoSize)
				{
					case AutoSize.NodeToText:
						AdjustNodeSizeToText();
						break;
					case AutoSize.NodeToTextHorz:
						AdjustNodeSizeToTextHorz();
						break;
					case AutoSize.NodeToTextVert:
						AdjustNodeSizeToTextVert();
						break;
				}
				AdjustNodeLinks();
				InvalidateItem();
				InvalidateHandles();
				AdjustNodeLinks();
			}
		}

		internal void SetAttachmentStyleInt(AttachmentStyle newValue)
		{
			attachmentStyle = newValue;
			// Changing the attachment style or dock of a label re-lays out all the docked siblings
			// inside the parent node.
			if (attachmentStyle == AttachmentStyle.Item && parent != null)
			{
				((Node) parent).PlaceInsideChildren();
			}
		}

		internal void SetDockInt(DockStyle newValue)
		{
			dock = newValue;
			if (attachmentStyle == AttachmentStyle.Item && parent != null)
			{
				((Node) parent).PlaceInsideChildren();
			}
		}

		internal void SetParentInt(Item newParent)
		{
			// The node is taken out of the old parent's children first, so it is never listed
			// under two parents.
			if (parent != null)
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (parent != null)
			{
				parent.children.Add(this);
				// A label on a link attaches to the nearest segment. A label on a node is docked
				// inside it.
				if (parent is Link)
				{
					FindNearestSegment(parent as Link);
				}
				else
				{
					if (attachmentStyle == AttachmentStyle.Item)
					{
						((Node)parent).PlaceInsideChildren();
					}
				}
			}
		}

		internal void PlaceInsideChildren()
		{		
			float left = 0;
			float right = 0;
			float top = 0;
			float bottom = 0;

			float drawWidth;
			if (this.drawWidth == 0)
			{
				Graphics grfx = af.CreateGraphics();
				af.CoordinatesDeviceToWorld(grfx);
				drawWidth = AddFlow.DistanceDeviceToWorld(grfx, 1);
				grfx.Dispose();
			}
			else
			{
				drawWidth = this.drawWidth;
			}

			// The docking area is the node rectangle shrunk by half the pen width on each side, so
			// children sit inside the drawn border.
			float x = Location.X + drawWidth / 2;
			float y = Location.Y + drawWidth / 2;
			float cx = Size.Width - drawWidth;
			float cy = Size.Height - drawWidth;

			// Children are docked in collection order, each taking space from what is left. This
			// mirrors WinForms docking, so earlier children take the outer edges.
			foreach (Node child in children)
			{
				if (child.attachmentStyle == AttachmentStyle.Item && child.dock != DockStyle.None)
				{
					float cx2 = child.Size.Width;
					float cy2 = child.Size.Height;
					switch (child.dock)
					{
						case DockStyle.Top:
							child.SetSizeInt(new SizeF(cx - left - right, cy2));
							child.SetLocationInt(new PointF(x + left, y + top));
							// top, bottom, left and right accumulate the space already taken by
							// docked children on each side.
							top += cy2;
							break;
						case DockStyle.Bottom:
							child.SetSizeInt(new SizeF(cx - left - right, cy2));
							// A bottom-docked child is placed at the bottom of the remaining area,
							// above the space already taken by earlier bottom children.
							child.SetLocationInt(new PointF(x + left, y + cy - bottom - cy2));
							bottom += cy2;
							break;
						case DockStyle.Left:
							child.SetSizeInt(new SizeF(cx2, cy - top - bottom));
							child.SetLocationInt(new PointF(x + left, y + top));
							left += cx2;
							break;
						case DockStyle.Right:
							child.SetSizeInt(new SizeF(cx2, cy - top - bottom));
							child.SetLocationInt(new PointF(x + cx - right - cx2, y + top));
							right += cx2;
							break;
						// Fill takes whatever remains and does not reduce the space left for later
						// children.
						case DockStyle.Fill:
							child.SetSizeInt(new SizeF(cx - left - right, cy - top - bottom));
							child.SetLocationInt(new PointF(x + left, y + top));
							break;
					}
				}
				// This recurses into every child, docked or not, so nested labels follow their own
				// parent.
				child.PlaceInsideChildren();
			}
			InvalidateItem();
		}

		internal void FindNearestSegment(Link link)
		{
			float distance = 0;
			PointF pt0 = AddFlow.CenterPoint(rc);
			for (int i = 0; i < link.aptf.Length - 1; i++)
			{
				PointF pt1 = AddFlow.MiddlePoint(link.aptf[i], link.aptf[i + 1]);
				float x = pt0.X - pt1.X;
				float y = pt0.Y - pt1.Y;
				// The squared distance is enough to compare, so no square root is taken.
				float d = ((float)(x * x + y * y));
				// distance starts at 0 and marks that nothing has been chosen yet, so the first
				// segment is always taken.
				if (distance == 0 || d < distance)
				{
					distance = d;
					segmentParent = i;
					// This stores the offset from the chosen segment's midpoint to the node
					// centre, so the label can keep its position relative to that segment.
					offsetParent = new SizeF(x, y);
				}
			}
		}

		internal bool IsDocked()
		{
			// A node counts as docked only when it has a parent, uses Item attachment, and has a
			// dock style other than None.
			return attachmentStyle == AttachmentStyle.Item && parent != null && dock != DockStyle.None;
		}
		#endregion Node methods

		#region Node Operators

		/// <summary>
		/// Gets the node that is linked with the node being passed to the method
		/// </summary>
		/// <param name="link">The link</param>
		/// <returns>The node that is linked to the node</returns>
		/// <remarks>
		/// <para>If the node is the origin of the link, the destination is returned.  If it is
		/// the destination, the origin is returned.  Consequently, this method can be used to go smoothly
		/// from a node to another along a chain of links.
		/// </para>
		/// </remarks>
		public Node GetLinkedNode(Link link)
		{
			Node node = null;
			if (link != null)
			{
				if (link.org == this)
				{
					node = link.dst;
				}
				else if (link.dst == this)
				{
					node = link.org;
				}
			}
			return node;
		}

		/// <summary>
		/// Clones the node to create the same node without any link connected to it
		/// </summary>
		/// <returns>
		/// The clone of the node (without any link connected to it)
		/// </returns>
		public object Clone()
		{
			// The clone gets no links, parent or children. Only the properties are copied.
			Node node = new Node();
			node.CloneProperties(this);
			return node;
		}

		/// <summary>
		/// Removes the node from the collection of nodes
		/// </summary>
		public void Remove()
		{
			if (!Existing)
			{
				return;
			}
			af.nodes.Remove(this);
		}

		/// <summary>
		/// Starts the edition of the label text
		/// </summary>
		/// <remarks>
		/// <para>The edition is started only when in-place edition is not enabled on the control
		/// (see the property <see cref="AddFlow.InPlaceEdition"/>).
		/// </para>
		/// </remarks>
		public void BeginEdit()
		{
			if (!Existing)
			{
				return;
			}
			// Starting an edit here is refused when in-place edition is enabled on the control.
			if (af.inPlaceEdition)
			{
				return;
			}
			af.StartEdition(this);
		}

		/// <summary>
		/// Stops the edition of the label text
		/// </summary>
		/// <param name="cancel">
		/// <para>Flag indicating whether the edition must be cancelled or updated.</para>
		/// </param>
		public void EndEdit(bool cancel)
		{
			if (!Existing)
			{
				return;
			}
			af.StopEdition(this, !cancel);
		}

		/// <summary>
		/// Gets the graphics path of the shape in its standard position (that is excluding the shadow area)
		/// </summary>
		/// <returns>
		/// The graphics path that builds the shape.
		/// </returns>
		public GraphicsPath GetPath()
		{
			return shape.GetPathOfShape(rc);
		}

		#endregion Node Operators

		#region Node dependency methodd

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeAttachmentStyle()
		{
			// Each ShouldSerialize compares against the control's default node, so only values
			// that differ from it are written to XML.
			return attachmentStyle != af.defnode.attachmentStyle;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeDock()
		{
			return dock != af.defnode.dock;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeOwnerDraw()
		{
			return ownerDraw != af.defnode.ownerDraw;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeSelectable()
		{
			return selectable != af.defnode.selectable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeLogical()
		{
			return logical != af.defnode.logical;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeHidden()
		{
			return hidden != af.defnode.hidden;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeHighlightChildren()
		{
			return highlightChildren != af.defnode.highlightChildren;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeRemoveChildren()
		{
			return removeChildren != af.defnode.removeChildren;
		}
		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeBackMode()
		{
			return backMode != af.defnode.backMode;
		}
		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeDrawColor()
		{
			return drawColor.Equals(af.defnode.drawColor) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeTextColor()
		{
			return textColor.Equals(af.defnode.textColor) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeImageIndex()
		{
			return imageIndex != af.defnode.imageIndex;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeText()
		{
			return text != af.defnode.text;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeTooltip()
		{
			return tooltip.Equals(af.defnode.tooltip) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public override bool ShouldSerializeUrl()
		{
			return url.Equals(af.defnode.url) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeImageLocation()
		{
			return imageLocation.X != af.defnode.imageLocation.X || imageLocation.Y != af.defnode.imageLocation.Y;
		}

		/// <summary>
		/// Resets the image location to its default value
		/// </summary>
		public void ResetImageLocation()
		{
			imageLocation = af.defnode.imageLocation;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeFont()
		{
			return font.Equals(af.defnode.font) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeDrawWidth()
		{
			return drawWidth != af.defnode.drawWidth;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeDashStyle()
		{
			return dashStyle != af.defnode.dashStyle;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeFillColor()
		{
			return fillColor.Equals(af.defnode.fillColor) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeGradientColor()
		{
			return gradientColor.Equals(af.defnode.gradientColor) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeGradientMode()
		{
			return gradientMode != af.defnode.gradientMode;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeShape()
		{
			return shape.Equals(af.defnode.shape) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeShadow()
		{
			return shadow.Equals(af.defnode.shadow) == false;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeImagePosition()
		{
			return imagePosition != af.defnode.imagePosition;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeAutoSize()
		{
			return autoSize != af.defnode.autoSize;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeAlignment()
		{
			return alignment != af.defnode.alignment;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeLabelEdit()
		{
			return labelEdit != af.defnode.labelEdit;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeTrimming()
		{
			return trimming != af.defnode.trimming;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeTextMargin()
		{
			return textMargin.Width != af.defnode.textMargin.Width || textMargin.Height != af.defnode.textMargin.Height;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeTransparent()
		{
			return transparent != af.defnode.transparent;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeGradient()
		{
			return gradient != af.defnode.gradient;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeXMoveable()
		{
			return xMoveable != af.defnode.xMoveable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeYMoveable()
		{
			return yMoveable != af.defnode.yMoveable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeXSizeable()
		{
			return xSizeable != af.defnode.xSizeable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeYSizeable()
		{
			return ySizeable != af.defnode.ySizeable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeInLinkable()
		{
			return inLinkable != af.defnode.inLinkable;
		}

		/// <summary>
		/// Determines whether the property has changed since it was defined
		/// </summary>
		public bool ShouldSerializeOutLinkable()
		{
			return outLinkable != af.defnode.outLinkable;
		}

		#endregion Node dependency methodd

		#region XmlSerialization

		/// <summary>
		/// This method is required by the IXmlSerializable interface
		/// </summary>
		/// <returns>Always returns null</returns>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Serializes the node to the XmlWriter instance
		/// </summary>
		/// <param name="writer">The serializer</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Node");
			WriteXmlAttributes(writer);
			WriteXmlProperties(writer);
			writer.WriteEndElement();
		}

		private void WriteXmlAttributes(XmlWriter writer)
		{
			// the command BeforeWriteXMLNode must be fired first in case it is used to configure
			// a Parent property that is going to be saved (this is the case 
			// with the label/item link system)
			string custom = af.FireBeforeWriteXMLNode(this);
			
			writer.WriteAttributeString("Index", XmlConvert.ToString(indexSerial));
			writer.WriteAttributeString("Left", XmlConvert.ToString(rc.Left));
			writer.WriteAttributeString("Top", XmlConvert.ToString(rc.Top));
			writer.WriteAttributeString("Width", XmlConvert.ToString(rc.Width));
			writer.WriteAttributeString("Height", XmlConvert.ToString(rc.Height));
			if (custom != null)
			{
				writer.WriteAttributeString("Custom", custom);
			}
		}

		private void WriteXmlProperties(XmlWriter writer)
		{
			if (ShouldSerializeHidden())
			{
				writer.WriteElementString("Hidden", hidden ? "True" : "False");
			}
			if (ShouldSerializeSelectable())
			{
				writer.WriteElementString("Selectable", selectable ? "True" : "False");
			}
			if (ShouldSerializeLogical())
			{
				writer.WriteElementString("Logical", logical ? "True" : "False");
			}
			if (ShouldSerializeOwnerDraw())
			{
				writer.WriteElementString("OwnerDraw", ownerDraw ? "True" : "False");
			}
			if (ShouldSerializeTransparent())
			{
				writer.WriteElementString("Transparent", transparent ? "True" : "False");
			}
			if (ShouldSerializeGradient())
			{
				writer.WriteElementString("Gradient", gradient ? "True" : "False");
			}
			if (ShouldSerializeXMoveable())
			{
				writer.WriteElementString("XMoveable", xMoveable ? "True" : "False");
			}
			if (ShouldSerializeYMoveable())
			{
				writer.WriteElementString("YMoveable", yMoveable ? "True" : "False");
			}
			if (ShouldSerializeXSizeable())
			{
				writer.WriteElementString("XSizeable", xSizeable ? "True" : "False");
			}
			if (ShouldSerializeYSizeable())
			{
				writer.WriteElementString("YSizeable", ySizeable ? "True" : "False");
			}
			if (ShouldSerializeInLinkable())
			{
				writer.WriteElementString("InLinkable", inLinkable ? "True" : "False");
			}
			if (ShouldSerializeOutLinkable())
			{
				writer.WriteElementString("OutLinkable", outLinkable ? "True" : "False");
			}
			if (ShouldSerializeLabelEdit())
			{
				writer.WriteElementString("LabelEdit", labelEdit ? "True" : "False");
			}
			if (ShouldSerializeHighlightChildren())
			{
				writer.WriteElementString("HighlightChildren", highlightChildren ? "True" : "False");
			}
			if (ShouldSerializeRemoveChildren())
			{
				writer.WriteElementString("RemoveChildren", removeChildren ? "True" : "False");
			}
			if (ShouldSerializeShadow())
			{
				shadow.WriteXml(writer);
			}
			if (ShouldSerializeShape())
			{
				shape.WriteXml(writer);
			}
			if (ShouldSerializeBackMode())
			{
				writer.WriteElementString("BackMode", backMode.ToString());
			}
			if (ShouldSerializeAutoSize())
			{
				writer.WriteElementString("AutoSize", autoSize.ToString());
			}
			if (ShouldSerializeAlignment())
			{
				writer.WriteElementString("Alignment", alignment.ToString());
			}
			if (ShouldSerializeImagePosition())
			{
				writer.WriteElementString("ImagePosition", imagePosition.ToString());
			}
			if (ShouldSerializeTrimming())
			{
				writer.WriteElementString("Trimming", trimming.ToString());
			}
			if (ShouldSerializeGradientMode())
			{
				writer.WriteElementString("GradientMode", gradientMode.ToString());
			}
			if (ShouldSerializeDashStyle())
			{
				writer.WriteElementString("DashStyle", dashStyle.ToString());
			}
			if (ShouldSerializeAttachmentStyle())
			{
				writer.WriteElementString("AttachmentStyle", attachmentStyle.ToString());
			}
			if (ShouldSerializeDock())
			{
				writer.WriteElementString("Dock", dock.ToString());
			}
			if (ShouldSerializeDrawWidth())
			{
				writer.WriteElementString("DrawWidth", drawWidth.ToString());
			}
			if (ShouldSerializeTextMargin())
			{
				writer.WriteStartElement("TextMargin");
				writer.WriteAttributeString("Width", textMargin.Width.ToString());
				writer.WriteAttributeString("Height", textMargin.Height.ToString());
				writer.WriteEndElement();
			}
			if (ShouldSerializeFillColor())
			{
				writer.WriteElementString("FillColor", fillColor.ToArgb().ToString());
			}
			if (ShouldSerializeDrawColor())
			{
				writer.WriteElementString("DrawColor", drawColor.ToArgb().ToString());
			}
			if (ShouldSerializeTextColor())
			{
				writer.WriteElementString("TextColor", textColor.ToArgb().ToString());
			}
			if (ShouldSerializeGradientColor())
			{
				writer.WriteElementString("GradientColor", gradientColor.ToArgb().ToString());
			}
			// Text, tooltip and url are written whenever they are non-empty, regardless of the
			// default node.
			if (text != null && text.Length > 0)
			{
				writer.WriteElementString("Text", text);
			}
			if (tooltip != null && tooltip.Length > 0)
			{
				writer.WriteElementString("Tooltip", tooltip);
			}
			if (url != null && url.Length > 0)
			{
				writer.WriteElementString("Url", url);
			}
			if (ShouldSerializeFont())
			{
				AddFlow.FontToXML(writer, font);
			}
			// Negative image indexes are never written.
			if (imageIndex >= 0 && ShouldSerializeImageIndex())
			{
				writer.WriteElementString("ImageIndex", imageIndex.ToString());
			}
			if (ShouldSerializeImageLocation())
			{
				writer.WriteStartElement("ImageLocation");
				writer.WriteAttributeString("X", XmlConvert.ToString(imageLocation.X));
				writer.WriteAttributeString("Y", XmlConvert.ToString(imageLocation.Y));
				writer.WriteEndElement();
			}
			// The parent index is written only when set. −1 stands for no parent.
			if (indexParent != -1)
			{
				writer.WriteElementString("Parent", XmlConvert.ToString(indexParent));
			}

			// note that this event must be fired last
			af.FireWriteXMLNodeExtraData(writer, this);
		}

		/// <summary>
		/// Deserializes the node from the XmlReader instance
		/// </summary>
		/// <param name="reader">The deserializer</param>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			string s = reader.GetAttribute("Index");
			if (s != null)
			{
				indexSerial = XmlConvert.ToInt32(s);
			}
			// The geometry attributes are required. XmlConvert throws when one is missing.
			rc = new RectangleF(
				XmlConvert.ToSingle(reader.GetAttribute("Left")),
				XmlConvert.ToSingle(reader.GetAttribute("Top")),
				XmlConvert.ToSingle(reader.GetAttribute("Width")),
				XmlConvert.ToSingle(reader.GetAttribute("Height")));
			// An empty element has no properties. Reading past it leaves the reader on the next
			// sibling.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			ReadXmlProperties(reader);
			reader.ReadEndElement();
		}

		/// <summary>
		/// Deserializes the properties of the node from the XmlReader instance
		/// </summary>
		/// <param name="reader">The deserializer</param>
		/// <remarks>
		/// <para>ReadXmlProperties reads the elements enclosed in the node element
		/// until a non-element node is reached.  Unknown elements are passed to the
		/// extra data event of the control.
		/// </para>
		/// </remarks>
		public void ReadXmlProperties(XmlReader reader)
		{
			// This reads the child elements until the closing tag. Each case must advance the
			// reader, or the loop never ends.
			while (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "Font":
						font = AddFlow.XMLToFont(reader);
						// XMLToFont leaves the reader on the Font element, so one extra Read moves
						// past it.
						reader.Read();
						break;
					case "FillColor":
						reader.ReadStartElement();
						fillColor = System.Drawing.Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "DrawColor":
						reader.ReadStartElement();
						drawColor = System.Drawing.Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "TextColor":
						reader.ReadStartElement();
						textColor = System.Drawing.Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "GradientColor":
						reader.ReadStartElement();
						gradientColor = Color.FromArgb(XmlConvert.ToInt32(reader.ReadString()));
						reader.ReadEndElement();
						break;
					case "Shape":
						shape.ReadXml(reader);
						break;
					case "Shadow":
						shadow.ReadXml(reader);
						break;
					case "AutoSize":
						reader.ReadStartElement();
						autoSize = (AutoSize)Enum.Parse(typeof(AutoSize), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "Alignment":
						reader.ReadStartElement();
						alignment = (Alignment)Enum.Parse(typeof(Alignment), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "ImagePosition":
						reader.ReadStartElement();
						imagePosition = (ImagePosition)Enum.Parse(typeof(ImagePosition), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "Trimming":
						reader.ReadStartElement();
						trimming = (StringTrimming)Enum.Parse(typeof(StringTrimming), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "GradientMode":
						reader.ReadStartElement();
						gradientMode = (LinearGradientMode)Enum.Parse(typeof(LinearGradientMode), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "BackMode":
						reader.ReadStartElement();
						backMode = (BackMode) Enum.Parse(typeof(BackMode), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "DashStyle":
						reader.ReadStartElement();
						dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "AttachmentStyle":
						reader.ReadStartElement();
						attachmentStyle = (AttachmentStyle) Enum.Parse(typeof(AttachmentStyle), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "Dock":
						reader.ReadStartElement();
						dock = (DockStyle) Enum.Parse(typeof(DockStyle), reader.ReadString());
						reader.ReadEndElement();
						break;
					case "DrawWidth":
						drawWidth = reader.ReadElementContentAsInt();
						break;
					case "ImageIndex":
						imageIndex = reader.ReadElementContentAsInt();
						break;
					case "ImageLocation":
						// The attributes are read by position, so X must be written before Y, as
						// WriteXml does.
						imageLocation = new PointF(XmlConvert.ToSingle(reader.GetAttribute(0)), XmlConvert.ToSingle(reader.GetAttribute(1)));
						reader.Read();
						break;
					case "TextMargin":
						// The attributes are read by position, in the Width then Height order used
						// by WriteXml.
						textMargin = new Size(XmlConvert.ToInt32(reader.GetAttribute(0)), XmlConvert.ToInt32(reader.GetAttribute(1)));
						reader.Read();
						break;
					case "Selectable":
						reader.ReadStartElement();
						// Only the exact string "True" reads as true. Anything else becomes false.
						selectable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "Hidden":
						reader.ReadStartElement();
						hidden = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "Transparent":
						reader.ReadStartElement();
						transparent = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "Gradient":
						reader.ReadStartElement();
						gradient = reader.ReadString() == "True";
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
					case "XMoveable":
						reader.ReadStartElement();
						xMoveable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "YMoveable":
						reader.ReadStartElement();
						yMoveable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "XSizeable":
						reader.ReadStartElement();
						xSizeable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "YSizeable":
						reader.ReadStartElement();
						ySizeable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "InLinkable":
						reader.ReadStartElement();
						inLinkable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "OutLinkable":
						reader.ReadStartElement();
						outLinkable = reader.ReadString() == "True";
						reader.ReadEndElement();
						break;
					case "LabelEdit":
						reader.ReadStartElement();
						labelEdit = reader.ReadString() == "True";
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
					case "Parent":
						indexParent = reader.ReadElementContentAsInt();
						break;
					default:
						// Unknown elements are passed to the control. The handler must consume the
						// element, or this loop does not advance.
						af.FireReadXMLNodeExtraData(reader, this);
						break;
				}
			}
		}

		#endregion XmlSerialization

		#region LinksCollection

		/// <summary>
		/// Represents a view on the links connected to a node
		/// </summary>
		/// <remarks>
		/// <para>Depending on how it was obtained, the collection holds the outgoing links,
		/// the incoming links or all the links of the node.  A reflexive link that appears 
		/// twice in a row in the links of the node is enumerated only once.</para>
		/// </remarks>
		public class LinksCollection : IEnumerable, ICollection
		{
			private Node node;
			private Type type;

			private LinksCollection()
			{
			}

			internal LinksCollection(Node node, Type lct)
			{
				this.node = node;
				type = lct;
			}

			/// <summary>
			/// Gets a value indicating whether the collection has a fixed size
			/// </summary>
			public bool IsFixedSize
			{
				get { return false; }
			}

			/// <summary>
			/// Gets a value indicating whether the collection is read-only
			/// </summary>
			public bool IsReadOnly
			{
				get { return false; }
			}

			/// <summary>
			/// Returns an enumerator over the links of the collection
			/// </summary>
			/// <returns>The enumerator</returns>
			public IEnumerator GetEnumerator()
			{
				ArrayList result = new ArrayList();
				int count = node.aLinks.Count;
				switch (type)
				{
					case Type.Out:
						for (int i = 0; i < count; i++)
						{
							Link link = node.aLinks[i] as Link;
							// A reflexive link sits twice in a row in aLinks. The first copy is
							// skipped so it is enumerated once.
							if (link.Reflexive && i < count - 1 && (Link)node.aLinks[i + 1] == link)
								continue;
							if (link.org == node)
								result.Add(link);
						}
						break;
					case Type.In:
						for (int i = 0; i < count; i++)
						{
							Link link = node.aLinks[i] as Link;
							if (link.Reflexive && i < count - 1 && (Link)node.aLinks[i + 1] == link)
								continue;
							if (link.dst == node)
								result.Add(link);
						}
						break;
					case Type.InOut:
						for (int i = 0; i < count; i++)
						{
							Link link = node.aLinks[i] as Link;
							if (link.Reflexive && i < count - 1 && (Link)node.aLinks[i + 1] == link)
								continue;
							result.Add(link);
						}
						break;
				}
				return result.GetEnumerator();
			}

			/// <summary>
			/// Gets a value indicating whether access to the collection is synchronized
			/// </summary>
			public bool IsSynchronized
			{
				get { return node.aLinks.IsSynchronized; }
			}

			/// <summary>
			/// Gets an object that can be used to synchronize access to the collection
			/// </summary>
			public object SyncRoot
			{
				get { return node.aLinks.SyncRoot; }
			}

			/// <summary>
			/// Copies the links of the collection to an array
			/// </summary>
			/// <param name="array">The destination array</param>
			/// <param name="arrayIndex">The index in the array at which copying begins</param>
			public void CopyTo(Array array, int arrayIndex)
			{
				switch (type)
				{
					case Type.Out:
					{
						ArrayList outLinks = new ArrayList();
						foreach (Link link in node.aLinks)
						{
							if (link.org == node)
								outLinks.Add(link);
						}
						outLinks.CopyTo(array, arrayIndex);
						break;
					}
					case Type.In:
					{
						ArrayList inLinks = new ArrayList();
						foreach (Link link in node.aLinks)
						{
							if (link.dst == node)
								inLinks.Add(link);
						}
						inLinks.CopyTo(array, arrayIndex);
						break;
					}
					case Type.InOut:
						// This copies aLinks as stored, including both entries of a reflexive
						// link.
						node.aLinks.CopyTo(array, arrayIndex);
						break;
				}
			}

			/// <summary>
			/// Removes all the links of the collection
			/// </summary>
			public void Clear()
			{
				node.DeleteLinks(type);
			}

			/// <summary>
			/// Gets the number of links in the collection
			/// </summary>
			public int Count
			{
				get
				{
					int count = 0;
					switch (type)
					{
						case Type.Out:
						case Type.In:
						case Type.InOut:
							for (int i = 0; i < node.aLinks.Count; i++)
							{
								Link link = node.aLinks[i] as Link;
								// Count skips the first of two adjacent copies of a reflexive
								// link, matching what the enumerator yields.
								if (link.Reflexive && i < node.aLinks.Count - 1 && (Link)node.aLinks[i + 1] == link)
									continue;
								if ((type == Type.Out && link.org != node) || (type == Type.In && link.dst != node))
									continue;
								count++;
							}
							break;
					}
					return count;
				}
			}

			/// <summary>
			/// Creates a link between the node of the collection and another node
			/// </summary>
			/// <param name="node">The other node</param>
			/// <returns>The new link</returns>
			public Link Add(Node node)
			{
				Link link = new Link(this.node.af.deflink);
				Add(link, node);
				return link;
			}

			/// <summary>
			/// Creates a link with a text between the node of the collection and another node
			/// </summary>
			/// <param name="node">The other node</param>
			/// <param name="text">The text of the link</param>
			/// <returns>The new link</returns>
			public Link Add(Node node, string text)
			{
				Link link = new Link(text, this.node.af.deflink);
				Add(link, node);
				return link;
			}

			/// <summary>
			/// Adds a link between the node of the collection and another node
			/// </summary>
			/// <param name="link">The link to add</param>
			/// <param name="node">The other node</param>
			/// <remarks>
			/// <para>For a collection of incoming links, the other node is the origin of the link;
			/// otherwise it is its destination.</para>
			/// </remarks>
			public void Add(Link link, Node node)
			{
				// For an In collection, the given node becomes the origin. For Out and InOut, this
				// node is the origin.
				Node org = type == Type.In ? node : this.node;
				Node dst = type == Type.In ? this.node : node;
				this.node.af.AddLinkInt(link, org, dst);
			}

			/// <summary>
			/// Removes a link from the graph
			/// </summary>
			/// <param name="link">The link to remove</param>
			public void Remove(Link link)
			{
				// Bounds are recomputed after removal, because the removed link may have defined
				// the edge of the graph.
				node.af.RemoveLinkInt(link);
				node.af.UpdateRect();
			}

			/// <summary>
			/// Gets the link at the specified position in the collection
			/// </summary>
			public Link this[int index]
			{
				get
				{
					// This walks the same filtered order as GetEnumerator. If index is past the
					// end, the last link visited is returned. With no links, the result is null.
					int position = 0;
					Link link = null;
					switch (type)
					{
						case Type.Out:
							for (int i = 0; i < node.aLinks.Count; i++)
							{
								link = node.aLinks[i] as Link;
								if (link.Reflexive && i < node.aLinks.Count - 1 && (Link)node.aLinks[i + 1] == link)
									continue;
								if (link.org == node)
								{
									if (position == index)
										break;
									position++;
								}
							}
							break;
						case Type.In:
							for (int i = 0; i < node.aLinks.Count; i++)
							{
								link = node.aLinks[i] as Link;
								if (link.Reflexive && i < node.aLinks.Count - 1 && (Link)node.aLinks[i + 1] == link)
									continue;
								if (link.dst == node)
								{
									if (position == index)
										break;
									position++;
								}
							}
							break;
						case Type.InOut:
							for (int i = 0; i < node.aLinks.Count; i++)
							{
								link = node.aLinks[i] as Link;
								if (link.Reflexive && i < node.aLinks.Count - 1 && (Link)node.aLinks[i + 1] == link)
									continue;
								if (position == index)
									break;
								position++;
							}
							break;
					}
					return link;
				}
			}

			internal enum Type
			{
				In = 0,
				Out = 1,
				InOut = 2,
			}
		}

		#endregion LinksCollection
	}
}
