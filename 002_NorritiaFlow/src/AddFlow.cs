namespace Norritia.Flow
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Serialization;

	using Norritia.Flow.Properties;

	/// <summary>
	/// The <c>AddFlow</c> control displays a diagram of nodes and links and lets it be edited.
	/// </summary>
	/// <remarks>
	/// Nodes are added with <c>Nodes.Add</c> and linked with <c>node.OutLinks.Add</c>. Every
	/// change made through the items is recorded for <c>Undo</c> and <c>Redo</c>.
	/// </remarks>
	[LicenseProvider(typeof(AddFlowLicenseProvider))]
	[Designer(typeof(AddFlowDesigner))]
	public partial class AddFlow : Control
	{
		// LICENCE

		internal bool				licensed;
		internal License			license;

		// DIAGRAM

		internal ItemsCollection	items;	// every item, in z-order
		internal NodesCollection	nodes;
		internal List<Item>		selItems	= new List<Item>();
		internal List<FlowImage>	images		= new List<FlowImage>();
		internal DefNode			defnode		= new DefNode();
		internal DefLink			deflink		= new DefLink();
		internal Undoman			undo;
		internal Connect			connect;

		// SETTINGS READ BY THE ITEMS

		internal int				selGrabSize				= 6;	// handle size, in pixels
		internal float				linkWidthWorld			= 6;	// width of the link hit area
		internal JumpSize			jumpSize				= JumpSize.Medium;
		internal RoundedCornerSize	roundedCornerSize		= RoundedCornerSize.Medium;
		internal LinkSelectionAreaWidth linkSelectionAreaWidth = LinkSelectionAreaWidth.Medium;
		internal bool				interactiveEventsOnly;
		internal bool				sendSelectionChangeEvent = true;

		// STATE

		internal int				repaint;	// BeginUpdate depth; nothing is invalidated above 0
		internal bool				inPlaceEdition;	// a text box is open over a node
		internal Zoom				zoom		= new Zoom();
		private int					changed;
		private bool				selChanged;
		private RectangleF			graphRect	= RectangleF.Empty;
		private Point				scrollPosition = Point.Empty;
		private TextBox				editBox;
		private Node				editNode;
		private HScrollBar			hScrollBar	= new HScrollBar();
		private VScrollBar			vScrollBar	= new VScrollBar();

		/// <summary>
		/// Creates an empty diagram control.
		/// </summary>
		public AddFlow()
		{
			// Validated as the layout components do: without a valid licence the control stays
			// unlicensed and shows the watermark.
			licensed = false;
			try
			{
				license = LicenseManager.Validate(typeof(AddFlow), this);
				licensed = true;
			}
			catch
			{
				licensed = false;
			}

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;

			items = new ItemsCollection();
			items.ClearColl += new ItemsCollection.ClearCollEventHandler(items_ClearColl);
			items.RemoveAtIndex += new ItemsCollection.RemoveAtIndexEventHandler(items_RemoveAtIndex);
			nodes = new NodesCollection(this);
			undo = new Undoman(this);
			connect = new Connect(this);
			defnode.Change += new DefNode.ChangeEventHandler(default_Change);
			deflink.Change += new DefLink.ChangeEventHandler(default_Change);

			hScrollBar.Dock = DockStyle.Bottom;
			vScrollBar.Dock = DockStyle.Right;
			hScrollBar.Visible = vScrollBar.Visible = false;
			hScrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			vScrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			Controls.Add(hScrollBar);
			Controls.Add(vScrollBar);
		}

		/// <summary>
		/// The licence is released with the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (license != null)
			{
				license.Dispose();
				license = null;
			}
			base.Dispose(disposing);
		}

		// EVENTS

		internal delegate void DesignModeChangeEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Raised when a default node or link changes in design mode, so the designer redraws.
		/// </summary>
		internal event DesignModeChangeEventHandler DesignModeChange;

		public event EventHandler<BeforeAddLinkEventArgs> BeforeAddLink;
		public event EventHandler<AfterAddLinkEventArgs> AfterAddLink;
		public event EventHandler<BeforeRemoveLinkEventArgs> BeforeRemoveLink;
		public event EventHandler<AfterRemoveLinkEventArgs> AfterRemoveLink;
		public event EventHandler<BeforeRemoveNodeEventArgs> BeforeRemoveNode;
		public event EventHandler<AfterRemoveNodeEventArgs> AfterRemoveNode;
		public event EventHandler<SelectionChangeArgs> SelectionChange;
		public event EventHandler<NodeOwnerDrawEventArgs> NodeOwnerDraw;
		public event EventHandler<LinkOwnerDrawEventArgs> LinkOwnerDraw;
		public event EventHandler<BeforeEditEventArgs> BeforeEdit;
		public event EventHandler<AfterEditEventArgs> AfterEdit;
		public event EventHandler<CancelEditEventArgs> CancelEdit;
		public event EventHandler<BeforeWriteXMLNodeEventArgs> BeforeWriteXMLNode;
		public event EventHandler<BeforeWriteXMLLinkEventArgs> BeforeWriteXMLLink;
		public event EventHandler<WriteXMLNodeExtraDataEventArgs> WriteXMLNodeExtraData;
		public event EventHandler<WriteXMLLinkExtraDataEventArgs> WriteXMLLinkExtraData;
		public event EventHandler<ReadXMLNodeExtraDataEventArgs> ReadXMLNodeExtraData;
		public event EventHandler<ReadXMLLinkExtraDataEventArgs> ReadXMLLinkExtraData;
		public event EventHandler<BeforeReadXMLNodeEventArgs> BeforeReadXMLNode;
		public event EventHandler<BeforeReadXMLLinkEventArgs> BeforeReadXMLLink;

		/// <summary>
		/// Returns true when a handler cancelled the new link.
		/// </summary>
		internal bool FireBeforeAddLink(Node org, Node dst)
		{
			BeforeAddLinkEventArgs e = new BeforeAddLinkEventArgs(org, dst);
			if (BeforeAddLink != null)
				BeforeAddLink(this, e);
			return e.Cancel.Cancel;
		}

		internal void FireAfterAddLink(Link link)
		{
			if (AfterAddLink != null)
				AfterAddLink(this, new AfterAddLinkEventArgs(link));
		}

		/// <summary>
		/// Returns true when a handler cancelled the removal.
		/// </summary>
		internal bool FireBeforeRemoveLink(Link link)
		{
			BeforeRemoveLinkEventArgs e = new BeforeRemoveLinkEventArgs(link);
			if (BeforeRemoveLink != null)
				BeforeRemoveLink(this, e);
			return e.Cancel.Cancel;
		}

		internal void FireAfterRemoveLink(Link link)
		{
			if (AfterRemoveLink != null)
				AfterRemoveLink(this, new AfterRemoveLinkEventArgs(link));
		}

		internal void FireSelectionChange(Item item)
		{
			if (SelectionChange != null)
				SelectionChange(this, new SelectionChangeArgs(item));
		}

		/// <summary>
		/// An owner-drawn node asks the NodeOwnerDraw handler which parts the control draws.
		/// </summary>
		internal NodeDrawFlags GetNodeDrawFlags(Graphics grfx, Node node)
		{
			NodeOwnerDrawEventArgs e = new NodeOwnerDrawEventArgs(node, grfx);
			if (NodeOwnerDraw != null)
				NodeOwnerDraw(this, e);
			return e.Flags;
		}

		internal LinkDrawFlags GetLinkDrawFlags(Graphics grfx, Link link)
		{
			LinkOwnerDrawEventArgs e = new LinkOwnerDrawEventArgs(link, grfx);
			if (LinkOwnerDraw != null)
				LinkOwnerDraw(this, e);
			return e.Flags;
		}

		internal string FireBeforeWriteXMLNode(Node node)
		{
			BeforeWriteXMLNodeEventArgs e = new BeforeWriteXMLNodeEventArgs(node);
			if (BeforeWriteXMLNode != null)
				BeforeWriteXMLNode(this, e);
			return e.Custom;
		}

		internal string FireBeforeWriteXMLLink(Link link)
		{
			BeforeWriteXMLLinkEventArgs e = new BeforeWriteXMLLinkEventArgs(link);
			if (BeforeWriteXMLLink != null)
				BeforeWriteXMLLink(this, e);
			return e.Custom;
		}

		internal void FireWriteXMLNodeExtraData(XmlWriter writer, Node node)
		{
			if (WriteXMLNodeExtraData != null)
				WriteXMLNodeExtraData(this, new WriteXMLNodeExtraDataEventArgs(writer, node));
		}

		internal void FireWriteXMLLinkExtraData(XmlWriter writer, Link link)
		{
			if (WriteXMLLinkExtraData != null)
				WriteXMLLinkExtraData(this, new WriteXMLLinkExtraDataEventArgs(writer, link));
		}

		/// <summary>
		/// The item readers hand over each element they do not know. The handler must consume
		/// it; with no handler the element is skipped, so the reader always moves on.
		/// </summary>
		internal void FireReadXMLNodeExtraData(XmlReader reader, Node node)
		{
			if (ReadXMLNodeExtraData != null)
				ReadXMLNodeExtraData(this, new ReadXMLNodeExtraDataEventArgs(reader, node));
			else
				reader.Skip();
		}

		internal void FireReadXMLLinkExtraData(XmlReader reader, Link link)
		{
			if (ReadXMLLinkExtraData != null)
				ReadXMLLinkExtraData(this, new ReadXMLLinkExtraDataEventArgs(reader, link));
			else
				reader.Skip();
		}

		private void default_Change(object sender, EventArgs e)
		{
			if (DesignMode && DesignModeChange != null)
				DesignModeChange(this, EventArgs.Empty);
		}

		// PROPERTIES

		/// <summary>
		/// Returns the nodes of the diagram.
		/// </summary>
		[Browsable(false)]
		public NodesCollection Nodes
		{
			get { return nodes; }
		}

		/// <summary>
		/// Returns the nodes and links of the diagram, in z-order (the last one is drawn on top).
		/// </summary>
		[Browsable(false)]
		public ItemsCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// Returns the images that <c>Node.ImageIndex</c> picks from.
		/// </summary>
		[Browsable(false)]
		public List<FlowImage> Images
		{
			get { return images; }
		}

		/// <summary>
		/// Returns the default properties given to new nodes.
		/// </summary>
		[Category("Behavior")]
		[Description("Returns the default properties given to new nodes")]
		public DefNode DefNode
		{
			get { return defnode; }
		}

		/// <summary>
		/// Returns the default properties given to new links.
		/// </summary>
		[Category("Behavior")]
		[Description("Returns the default properties given to new links")]
		public DefLink DefLink
		{
			get { return deflink; }
		}

		/// <summary>
		/// Returns/sets the scrolling position, in pixels.
		/// </summary>
		[Browsable(false)]
		public Point ScrollPosition
		{
			get { return scrollPosition; }
			set
			{
				if (scrollPosition != value)
				{
					scrollPosition = value;
					UpdateScrollBars();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The rectangle from the origin to the far corner of the items, in world coordinates.
		/// </summary>
		internal RectangleF GraphRect
		{
			get { return graphRect; }
		}

		internal bool UndoAllowed
		{
			get { return undo.CanUndoRedo && !undo.SkipUndo; }
		}

		/// <summary>
		/// One world unit is one pixel: the diagram is not zoomed.
		/// </summary>
		internal bool IsOnePixelUnit
		{
			get { return zoom.X == 1 && zoom.Y == 1; }
		}

		// UNDO

		/// <summary>
		/// Starts a group of changes that Undo takes back in one step. Codes 1 to 999 are the
		/// library's own and are refused.
		/// </summary>
		public void BeginAction(int code)
		{
			undo.BeginAction(code);
		}

		/// <summary>
		/// Ends the group started by BeginAction.
		/// </summary>
		public void EndAction()
		{
			undo.EndAction();
		}

		/// <summary>
		/// Takes back the last change, or the last group of changes.
		/// </summary>
		public void Undo()
		{
			undo.Undo();
			UpdateRect();
		}

		/// <summary>
		/// Applies again the last change taken back by Undo.
		/// </summary>
		public void Redo()
		{
			undo.Redo();
			UpdateRect();
		}

		public bool CanUndo()
		{
			return undo.CanUndo();
		}

		public bool CanRedo()
		{
			return undo.CanRedo();
		}

		internal int GetChangedFlag()
		{
			return changed;
		}

		internal void IncrementChangedFlag(int n)
		{
			changed += n;
		}

		internal void SetSelChangedFlag(bool value)
		{
			selChanged = value;
		}

		// NODES AND LINKS

		internal void AddNodeInt(Node node)
		{
			if (node.af != null)
				throw new AddFlowException(Resources.ItemAlreadyOwnedError);
			node.af = this;
			nodes.AddInt(node);
			items.Add(node);
			if (node.selected)
				selItems.Add(node);
			// A label removed with its parent goes back into the parent's children.
			if (node.parent != null && !node.parent.children.Contains(node))
				node.parent.children.Add(node);
			node.AdjustNodeSize();
			if (UndoAllowed)
				undo.SubmitTask(new AddNodeTask(node));
			node.InvalidateItem();
			UpdateRect2(node.GetRectShadow());
			IncrementChangedFlag(1);
		}

		/// <summary>
		/// Removes a node with its links, and its children when RemoveChildren says so, as one
		/// undo step. BeforeRemoveNode may cancel.
		/// </summary>
		internal void RemoveNodeInt(Node node)
		{
			if (node.af != this)
				return;
			if (!interactiveEventsOnly)
			{
				BeforeRemoveNodeEventArgs e = new BeforeRemoveNodeEventArgs(node);
				if (BeforeRemoveNode != null)
					BeforeRemoveNode(this, e);
				if (e.Cancel.Cancel)
					return;
			}
			bool groupStarted = UndoAllowed && !undo.IsCurrentActionGroup();
			if (groupStarted)
				undo.BeginActionInternal(Action.NodeRemove);

			if (node.isEditing)
				StopEdition(node, false);
			node.DeleteLinks(Node.LinksCollection.Type.InOut);
			if (node.removeChildren)
				for (int i = node.children.Count - 1; i >= 0; i--)
					RemoveNodeInt(node.children[i]);
			if (node.selected)
				node.Selected = false;
			if (UndoAllowed)
				undo.SubmitTask(new DeleteNodeTask(node, node.GetZOrder()));
			node.InvalidateItem();
			node.InvalidateHandles();
			if (node.parent != null)
				node.parent.children.Remove(node);
			items.Remove(node);
			nodes.RemoveInt(node);
			node.af = null;

			if (groupStarted)
				undo.EndActionInternal();
			IncrementChangedFlag(1);
			if (!interactiveEventsOnly && AfterRemoveNode != null)
				AfterRemoveNode(this, new AfterRemoveNodeEventArgs(node));
		}

		/// <summary>
		/// Removes every node, and so every link, as one undo step.
		/// </summary>
		internal void ClearNodes()
		{
			bool groupStarted = UndoAllowed && !undo.IsCurrentActionGroup();
			if (groupStarted)
				undo.BeginActionInternal(Action.ClearNodes);
			for (int i = nodes.Count - 1; i >= 0; i--)
				if (i < nodes.Count)
					RemoveNodeInt(nodes[i]);
			if (groupStarted)
				undo.EndActionInternal();
			UpdateRect();
		}

		/// <summary>
		/// Links two nodes of the diagram with the link. BeforeAddLink may cancel.
		/// </summary>
		internal void AddLinkInt(Link link, Node org, Node dst)
		{
			if (link.af != null)
				throw new AddFlowException(Resources.ItemAlreadyOwnedError);
			if (org.af != this || dst.af != this)
				throw new AddFlowException(Resources.ItemMustBeInGraphError);
			if (!interactiveEventsOnly && FireBeforeAddLink(org, dst))
				return;
			link.org = org;
			link.dst = dst;
			link.InitPoints();
			if (link.line.HVStyle)
				link.ChangeLineStyle();
			AddLinkToGraph(link);
			if (link.selected)
				selItems.Add(link);
			link.CalcRect();
			if (UndoAllowed)
				undo.SubmitTask(new AddLinkTask(link));
			link.InvalidateItem();
			UpdateRect2(link.rcSeg);
			IncrementChangedFlag(1);
			if (!interactiveEventsOnly)
				FireAfterAddLink(link);
		}

		/// <summary>
		/// Removes a link, and its children when RemoveChildren says so, as one undo step.
		/// BeforeRemoveLink may cancel.
		/// </summary>
		internal void RemoveLinkInt(Link link)
		{
			if (link.af != this)
				return;
			if (!interactiveEventsOnly && FireBeforeRemoveLink(link))
				return;
			bool groupStarted = UndoAllowed && !undo.IsCurrentActionGroup();
			if (groupStarted)
				undo.BeginActionInternal(Action.LinkRemove);
			// The task takes the children before they go, and is submitted after them so that
			// Undo brings the link back first.
			DeleteLinkTask task = UndoAllowed ? new DeleteLinkTask(link, link.GetZOrder()) : null;
			if (link.removeChildren)
				for (int i = link.children.Count - 1; i >= 0; i--)
					RemoveNodeInt(link.children[i]);
			if (task != null)
				undo.SubmitTask(task);
			if (link.selected)
				link.Selected = false;
			link.InvalidateItem();
			RemoveLinkFromGraph(link);
			if (groupStarted)
				undo.EndActionInternal();
			IncrementChangedFlag(1);
			if (!interactiveEventsOnly)
				FireAfterRemoveLink(link);
		}

		/// <summary>
		/// Puts a link that has its ends and points back into the diagram (used by the tasks).
		/// </summary>
		internal void AddLinkToGraph(Link link)
		{
			link.af = this;
			items.Add(link);
			// A reflexive link is stored twice in a row in its node's links.
			link.org.aLinks.Add(link);
			link.dst.aLinks.Add(link);
		}

		internal void RemoveLinkFromGraph(Link link)
		{
			link.org.aLinks.Remove(link);
			link.dst.aLinks.Remove(link);
			items.Remove(link);
			link.af = null;
		}

		private void items_ClearColl(object sender, EventArgs e)
		{
			ClearNodes();
		}

		private void items_RemoveAtIndex(object sender, RemoveAtIndexEventArgs e)
		{
			Item item = items[e.Index];
			if (item is Node)
				RemoveNodeInt((Node) item);
			else
				RemoveLinkInt((Link) item);
			UpdateRect();
		}

		/// <summary>
		/// Brings the selected items to the top of the z-order, keeping their order, as one undo
		/// step.
		/// </summary>
		public new void BringToFront()
		{
			bool groupStarted = UndoAllowed && !undo.IsCurrentActionGroup();
			if (groupStarted)
				undo.BeginActionInternal(Action.ZOrder);
			foreach (Item item in selItems.ToArray())
				item.ZOrder = items.Count - 1;
			if (groupStarted)
				undo.EndActionInternal();
		}

		// PAINTING

		/// <summary>
		/// Returns/sets the zoom of the diagram.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the zoom of the diagram")]
		public Zoom Zoom
		{
			get { return zoom; }
			set
			{
				zoom = value;
				UpdateScrollBars();
				Invalidate();
			}
		}

		/// <summary>
		/// Draws the grid, the items in z-order, the handles of the selected items, what the mouse
		/// is doing, then, unlicensed, the watermark. Nothing is drawn between BeginUpdate and
		/// EndUpdate.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (repaint != 0)
				return;
			Graphics grfx = e.Graphics;
			CoordinatesDeviceToWorld(grfx);
			DrawGrid(grfx);
			foreach (Item item in items)
				if (!item.hidden)
					item.Draw(grfx);
			foreach (Item item in selItems)
				DrawSelection(grfx, item, item == selItems[0]);
			DrawInteraction(grfx);

			if (!licensed)
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = sf.LineAlignment = StringAlignment.Center;
				using (Font font = new Font(Font.FontFamily, 20, FontStyle.Bold))
				using (Brush brush = new SolidBrush(Color.FromArgb(96, Color.Gray)))
					grfx.DrawString(Resources.Unlicensed, font, brush, ClientRectangle, sf);
			}
		}

		/// <summary>
		/// A selected node gets its frame and the handles of the sides it may be sized by; a
		/// selected link gets a handle on each point (and in the middle of each segment where
		/// points may be added). The first selected item has filled handles. Its children get a
		/// frame when HighlightChildren is set.
		/// </summary>
		private void DrawSelection(Graphics grfx, Item item, bool first)
		{
			if (item.highlightChildren)
				foreach (Node child in item.children)
					if (!child.hidden)
						child.DrawChildFrame(grfx);

			List<PointF> handles = new List<PointF>();
			Node node = item as Node;
			if (node != null)
			{
				node.DrawSelectionFrame(grfx);
				PointF[] apt = node.GetHandlePoints(grfx);
				for (int i = 0; i < Node.HandlesNode; i++)
					if (IsHandleSizeable(node, i))
						handles.Add(apt[i]);
			}
			else
				handles.AddRange(GetLinkHandlePoints(grfx, (Link) item));

			CoordinatesWorldToDevice(grfx);
			foreach (PointF pt in handles)
			{
				Rectangle rc = new Rectangle((int) pt.X - selGrabSize / 2, (int) pt.Y - selGrabSize / 2, selGrabSize, selGrabSize);
				grfx.FillRectangle(first ? Brushes.Black : Brushes.White, rc);
				grfx.DrawRectangle(Pens.Black, rc);
			}
			CoordinatesDeviceToWorld(grfx);
		}

		/// <summary>
		/// The handles of a link, in device coordinates: one on each point, followed, where points
		/// may be added, by one in the middle of the segment that starts there.
		/// </summary>
		private static PointF[] GetLinkHandlePoints(Graphics grfx, Link link)
		{
			List<PointF> handles = new List<PointF>();
			for (int i = 0; i < link.aptf.Length; i++)
			{
				handles.Add(link.aptf[i]);
				if (link.line.NewPointsAllowed && i < link.aptf.Length - 1)
					handles.Add(MiddlePoint(link.aptf[i], link.aptf[i + 1]));
			}
			PointF[] apt = handles.ToArray();
			TransformPoints(grfx, apt, false);
			return apt;
		}

		/// <summary>
		/// Handles 0 to 7 run from the top left corner to the bottom right one; a corner needs
		/// both directions sizeable, a side its own.
		/// </summary>
		internal static bool IsHandleSizeable(Node node, int handle)
		{
			switch (handle)
			{
				case 1:
				case 6:
					return node.ySizeable;
				case 3:
				case 4:
					return node.xSizeable;
				default:
					return node.xSizeable && node.ySizeable;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		/// <summary>
		/// A scroll bar shows where the zoomed diagram is larger than the view, and follows the
		/// scrolling position.
		/// </summary>
		private void UpdateScrollBars()
		{
			Size diagram = Size.Ceiling(new SizeF(graphRect.Right * zoom.X, graphRect.Bottom * zoom.Y));
			vScrollBar.Visible = diagram.Height > ClientSize.Height;
			hScrollBar.Visible = diagram.Width > ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0);
			SetScrollBar(hScrollBar, diagram.Width, ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0), scrollPosition.X);
			SetScrollBar(vScrollBar, diagram.Height, ClientSize.Height - (hScrollBar.Visible ? hScrollBar.Height : 0), scrollPosition.Y);
		}

		private static void SetScrollBar(ScrollBar bar, int diagram, int view, int position)
		{
			bar.Maximum = Math.Max(diagram, 0);
			bar.LargeChange = Math.Max(view, 1);
			bar.Value = Math.Max(0, Math.Min(position, bar.Maximum - bar.LargeChange + 1));
		}

		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// The bar's value changes after this event, so the new one is taken from it.
			Point pt = scrollPosition;
			if (sender == hScrollBar)
				pt.X = e.NewValue;
			else
				pt.Y = e.NewValue;
			ScrollPosition = pt;
		}

		// UPDATE

		/// <summary>
		/// Holds painting back until EndUpdate, for many changes in a row.
		/// </summary>
		public void BeginUpdate()
		{
			repaint++;
		}

		public void EndUpdate()
		{
			if (repaint > 0)
				repaint--;
			if (repaint == 0)
			{
				UpdateRect();
				Invalidate();
			}
		}

		/// <summary>
		/// Computes the diagram rectangle again from every item.
		/// </summary>
		internal void UpdateRect()
		{
			graphRect = RectangleF.Empty;
			foreach (Item item in items)
				UpdateRect2(item is Node ? ((Node) item).GetRectShadow() : ((Link) item).rcSeg);
		}

		/// <summary>
		/// Extends the diagram rectangle to the rectangle given.
		/// </summary>
		internal void UpdateRect2(RectangleF rc)
		{
			graphRect = RectangleF.FromLTRB(0, 0, Math.Max(graphRect.Right, rc.Right), Math.Max(graphRect.Bottom, rc.Bottom));
			UpdateScrollBars();
		}

		internal bool IsRectIsInInvalidRegion(RectangleF rc)
		{
			// No region is held back from painting, so every rectangle may be drawn over.
			return false;
		}

		// IN-PLACE EDITING

		/// <summary>
		/// Opens a text box over the node, holding its text. BeforeEdit may cancel.
		/// </summary>
		internal void StartEdition(Node node)
		{
			BeforeEditEventArgs e = new BeforeEditEventArgs(node);
			if (BeforeEdit != null)
				BeforeEdit(this, e);
			if (e.Cancel.Cancel)
				return;
			Graphics grfx = CreateGraphics();
			CoordinatesDeviceToWorld(grfx);
			Rectangle rc = Rectangle.Round(RectWorldToDevice(grfx, node.rc));
			grfx.Dispose();

			editNode = node;
			editBox = new TextBox();
			editBox.Multiline = true;
			editBox.Bounds = rc;
			editBox.Font = node.font;
			editBox.Text = node.text;
			editBox.KeyDown += new KeyEventHandler(editBox_KeyDown);
			Controls.Add(editBox);
			editBox.Focus();
			node.isEditing = true;
			inPlaceEdition = true;
		}

		/// <summary>
		/// Closes the text box. With update, the typed text becomes the node's text (AfterEdit
		/// may change or cancel it); otherwise the text stays as it was.
		/// </summary>
		internal void StopEdition(Node node, bool update)
		{
			if (!inPlaceEdition || node != editNode)
				return;
			string text = editBox.Text;
			Controls.Remove(editBox);
			editBox.Dispose();
			editBox = null;
			editNode = null;
			node.isEditing = false;
			inPlaceEdition = false;
			if (update)
			{
				AfterEditEventArgs e = new AfterEditEventArgs(text, node);
				if (AfterEdit != null)
					AfterEdit(this, e);
				if (!e.Cancel.Cancel)
					node.Text = e.Text;
			}
			else if (CancelEdit != null)
				CancelEdit(this, new CancelEditEventArgs(text, node));
			Focus();
		}

		private void editBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter ends the edit with the new text (Ctrl+Enter gives a new line); Escape cancels.
			if (e.KeyCode == Keys.Enter && !e.Control)
			{
				e.SuppressKeyPress = true;
				StopEdition(editNode, true);
			}
			else if (e.KeyCode == Keys.Escape)
				StopEdition(editNode, false);
		}

		// COORDINATES

		/// <summary>
		/// Sets the graphics to draw in world coordinates: zoomed, then moved by the scrolling
		/// position.
		/// </summary>
		internal void CoordinatesDeviceToWorld(Graphics grfx)
		{
			grfx.PageUnit = GraphicsUnit.Pixel;
			grfx.ResetTransform();
			grfx.TranslateTransform(-scrollPosition.X, -scrollPosition.Y);
			grfx.ScaleTransform(zoom.X, zoom.Y);
		}

		/// <summary>
		/// Sets the graphics back to draw in pixels.
		/// </summary>
		internal void CoordinatesWorldToDevice(Graphics grfx)
		{
			grfx.PageUnit = GraphicsUnit.Pixel;
			grfx.ResetTransform();
		}

		internal Rectangle GetClientRectangleInWorldCoordinates()
		{
			Rectangle rc = ClientRectangle;
			return Rectangle.Round(RectangleF.FromLTRB(
				(rc.Left + scrollPosition.X) / zoom.X, (rc.Top + scrollPosition.Y) / zoom.Y,
				(rc.Right + scrollPosition.X) / zoom.X, (rc.Bottom + scrollPosition.Y) / zoom.Y));
		}

		internal static PointF PointWorldToDevice(Graphics grfx, PointF pt)
		{
			PointF[] apt = new PointF[] { pt };
			TransformPoints(grfx, apt, false);
			return apt[0];
		}

		internal static RectangleF RectWorldToDevice(Graphics grfx, RectangleF rc)
		{
			PointF[] apt = new PointF[] { rc.Location, new PointF(rc.Right, rc.Bottom) };
			TransformPoints(grfx, apt, false);
			return Rect(apt[0], apt[1]);
		}

		internal static Rectangle RectWorldToDevice(Graphics grfx, Rectangle rc)
		{
			return Rectangle.Round(RectWorldToDevice(grfx, (RectangleF) rc));
		}

		internal static float DistanceDeviceToWorld(Graphics grfx, float distance)
		{
			return SizeDeviceToWorld(grfx, new SizeF(distance, 0)).Width;
		}

		internal static SizeF SizeDeviceToWorld(Graphics grfx, SizeF sz)
		{
			PointF[] apt = new PointF[] { PointF.Empty, new PointF(sz.Width, sz.Height) };
			TransformPoints(grfx, apt, true);
			return new SizeF(Math.Abs(apt[1].X - apt[0].X), Math.Abs(apt[1].Y - apt[0].Y));
		}

		/// <summary>
		/// The page unit is the pixel (see CoordinatesDeviceToWorld), so only the page scale
		/// stands between page and device.
		/// </summary>
		internal static SizeF SizeDeviceToPage(Graphics grfx, SizeF sz)
		{
			return new SizeF(sz.Width / grfx.PageScale, sz.Height / grfx.PageScale);
		}

		/// <summary>
		/// Moves points between world and device coordinates with the world transform of the
		/// graphics (its page unit is the pixel).
		/// </summary>
		internal static void TransformPoints(Graphics grfx, PointF[] apt, bool deviceToWorld)
		{
			Matrix matrix = grfx.Transform;
			matrix.Scale(grfx.PageScale, grfx.PageScale, MatrixOrder.Append);
			if (deviceToWorld)
				matrix.Invert();
			matrix.TransformPoints(apt);
			matrix.Dispose();
		}

		// GEOMETRY

		internal static PointF CenterPoint(RectangleF rc)
		{
			return new PointF(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);
		}

		internal static PointF MiddlePoint(PointF pt1, PointF pt2)
		{
			return new PointF((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
		}

		/// <summary>
		/// The rectangle that two points span, whatever their order.
		/// </summary>
		internal static RectangleF Rect(PointF pt1, PointF pt2)
		{
			return RectangleF.FromLTRB(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y),
				Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));
		}

		/// <summary>
		/// The three points stand on one horizontal or one vertical line.
		/// </summary>
		internal static bool IsAligned(PointF pt1, PointF pt2, PointF pt3)
		{
			return (pt1.X == pt2.X && pt2.X == pt3.X) || (pt1.Y == pt2.Y && pt2.Y == pt3.Y);
		}

		/// <summary>
		/// The segments [pt1, pt2] and [pt3, pt4] cross.
		/// </summary>
		internal static bool InterSeg(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
		{
			float d1 = Cross(pt3, pt4, pt1);
			float d2 = Cross(pt3, pt4, pt2);
			float d3 = Cross(pt1, pt2, pt3);
			float d4 = Cross(pt1, pt2, pt4);
			return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
		}

		private static float Cross(PointF pt1, PointF pt2, PointF pt)
		{
			return (pt2.X - pt1.X) * (pt.Y - pt1.Y) - (pt2.Y - pt1.Y) * (pt.X - pt1.X);
		}

		/// <summary>
		/// The distance from a point to the segment [pt1, pt2].
		/// </summary>
		internal static float GetSegDist(PointF pt1, PointF pt2, PointF pt)
		{
			float dx = pt2.X - pt1.X;
			float dy = pt2.Y - pt1.Y;
			float len2 = dx * dx + dy * dy;
			float t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((pt.X - pt1.X) * dx + (pt.Y - pt1.Y) * dy) / len2));
			float x = pt1.X + t * dx - pt.X;
			float y = pt1.Y + t * dy - pt.Y;
			return (float) Math.Sqrt(x * x + y * y);
		}

		/// <summary>
		/// Where the half-line from ptFrom through pt crosses the closed polygon, the crossing
		/// nearest to pt; pt itself when the half-line does not cross it.
		/// </summary>
		internal static PointF GetPolyNearestPt(PointF[] apt, int nbPt, PointF pt, PointF ptFrom)
		{
			PointF result = pt;
			float best = float.MaxValue;
			float dx = pt.X - ptFrom.X;
			float dy = pt.Y - ptFrom.Y;
			for (int i = 0; i < nbPt; i++)
			{
				PointF a = apt[i];
				PointF b = apt[(i + 1) % nbPt];
				float ex = b.X - a.X;
				float ey = b.Y - a.Y;
				float den = dx * ey - dy * ex;
				if (den == 0)
					continue;
				// t along the half-line, u along the edge.
				float t = ((a.X - ptFrom.X) * ey - (a.Y - ptFrom.Y) * ex) / den;
				float u = ((a.X - ptFrom.X) * dy - (a.Y - ptFrom.Y) * dx) / den;
				if (t < 0 || u < 0 || u > 1)
					continue;
				PointF ptInter = new PointF(ptFrom.X + t * dx, ptFrom.Y + t * dy);
				float d = (ptInter.X - pt.X) * (ptInter.X - pt.X) + (ptInter.Y - pt.Y) * (ptInter.Y - pt.Y);
				if (d < best)
				{
					best = d;
					result = ptInter;
				}
			}
			return result;
		}

		/// <summary>
		/// Where the half-line from ptFrom through pt crosses the ellipse inscribed in rc.
		/// </summary>
		internal static PointF GetEllipseNearestPt(RectangleF rc, PointF pt, PointF ptFrom)
		{
			PointF center = CenterPoint(rc);
			float a = rc.Width / 2;
			float b = rc.Height / 2;
			float dx = pt.X - ptFrom.X;
			float dy = pt.Y - ptFrom.Y;
			float ox = ptFrom.X - center.X;
			float oy = ptFrom.Y - center.Y;
			// Solves ((ox + t dx) / a)^2 + ((oy + t dy) / b)^2 = 1 for the positive t.
			float qa = dx * dx / (a * a) + dy * dy / (b * b);
			float qb = 2 * (ox * dx / (a * a) + oy * dy / (b * b));
			float qc = ox * ox / (a * a) + oy * oy / (b * b) - 1;
			if (qa == 0 || a == 0 || b == 0)
				return ptFrom;
			float t = (-qb + (float) Math.Sqrt(Math.Max(0, qb * qb - 4 * qa * qc))) / (2 * qa);
			return new PointF(ptFrom.X + t * dx, ptFrom.Y + t * dy);
		}

		// XML

		/// <summary>
		/// Writes the whole diagram: the defaults, then every node and link in z-order. The items
		/// are numbered first, so that a link names its ends and a label its parent by number.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			int index = 0;
			foreach (Item item in items)
				item.indexSerial = index++;
			foreach (Item item in items)
			{
				Link link = item as Link;
				if (link != null)
				{
					link.orgIndexSerial = link.org.indexSerial;
					link.dstIndexSerial = link.dst.indexSerial;
				}
				else
				{
					Node node = (Node) item;
					node.indexParent = node.parent != null && node.parent.af == this ? node.parent.indexSerial : -1;
				}
			}

			writer.WriteStartElement("AddFlow");
			defnode.WriteXml(writer);
			deflink.WriteXml(writer);
			foreach (Item item in items)
				((IXmlSerializable) item).WriteXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads a diagram written by WriteXml in place of the current one. BeforeReadXMLNode and
		/// BeforeReadXMLLink let a handler give the item to read into. The links find their ends
		/// and the labels their parents by number. Loading leaves nothing to undo.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			bool skipUndo = undo.SkipUndo;
			undo.SkipUndo = true;
			ClearNodes();

			List<Item> read = new List<Item>();
			reader.MoveToContent();
			reader.ReadStartElement("AddFlow");
			while (reader.NodeType == XmlNodeType.Element)
			{
				switch (reader.Name)
				{
					case "DefaultNode":
						defnode.ReadXml(reader);
						break;
					case "DefaultLink":
						deflink.ReadXml(reader);
						break;
					case "Node":
						BeforeReadXMLNodeEventArgs en = new BeforeReadXMLNodeEventArgs(reader.GetAttribute("Custom"), defnode);
						if (BeforeReadXMLNode != null)
							BeforeReadXMLNode(this, en);
						read.Add(ReadItem(reader, en.Node != null ? en.Node : new Node(en.DefNode)));
						break;
					case "Link":
						BeforeReadXMLLinkEventArgs el = new BeforeReadXMLLinkEventArgs(reader.GetAttribute("Custom"), deflink);
						if (BeforeReadXMLLink != null)
							BeforeReadXMLLink(this, el);
						read.Add(ReadItem(reader, el.Link != null ? el.Link : new Link(el.DefLink)));
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.ReadEndElement();

			Dictionary<int, Item> byIndex = new Dictionary<int, Item>();
			foreach (Item item in read)
				byIndex[item.indexSerial] = item;
			foreach (Item item in read)
				if (item is Node)
					AddNodeInt((Node) item);
			foreach (Item item in read)
			{
				Link link = item as Link;
				if (link == null)
					continue;
				AddLinkInt(link, (Node) byIndex[link.orgIndexSerial], (Node) byIndex[link.dstIndexSerial]);
				// The file holds the inner points, and an end point only where it is adjusted;
				// the other ends come from the nodes.
				if (link.af == this && link.aTemp != null && link.aTemp.Count > 0)
				{
					link.aptf = new PointF[link.aTemp.Count + (link.adjustOrg ? 0 : 1) + (link.adjustDst ? 0 : 1)];
					link.aTemp.CopyTo(link.aptf, link.adjustOrg ? 0 : 1);
					link.CalcLinkTips(!link.adjustOrg, !link.adjustDst);
					link.CalcRect();
				}
			}
			// The items take back the z-order of the file.
			int zorder = 0;
			foreach (Item item in read)
			{
				Node node = item as Node;
				if (node != null && node.indexParent != -1)
					node.SetParentInt(byIndex[node.indexParent]);
				if (item.af == this)
					item.SetZOrderInt(zorder++);
			}

			undo.SkipUndo = skipUndo;
			undo.Clear();
			UpdateRect();
			Invalidate();
		}

		/// <summary>
		/// The item readers hand unknown elements to the control's events, so the item belongs to
		/// the control while it reads.
		/// </summary>
		private Item ReadItem(XmlReader reader, Item item)
		{
			item.af = this;
			((IXmlSerializable) item).ReadXml(reader);
			item.af = null;
			return item;
		}


		internal static void FontToXML(XmlWriter writer, Font font)
		{
			writer.WriteStartElement("Font");
			writer.WriteAttributeString("Name", font.Name);
			writer.WriteAttributeString("Size", XmlConvert.ToString(font.Size));
			writer.WriteAttributeString("Style", font.Style.ToString());
			writer.WriteAttributeString("Unit", font.Unit.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the attributes of a Font element and leaves the reader on it.
		/// </summary>
		internal static Font XMLToFont(XmlReader reader)
		{
			return new Font(reader.GetAttribute("Name"),
				XmlConvert.ToSingle(reader.GetAttribute("Size")),
				(FontStyle) Enum.Parse(typeof(FontStyle), reader.GetAttribute("Style")),
				(GraphicsUnit) Enum.Parse(typeof(GraphicsUnit), reader.GetAttribute("Unit")));
		}
	}
}
