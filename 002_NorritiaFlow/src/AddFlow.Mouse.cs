namespace Norritia.Flow
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// The editing of the diagram with the mouse: a click selects the top item under the pointer;
	/// dragging a selected node moves the selected nodes, dragging one of its handles resizes it,
	/// dragging a handle of a selected link stretches the link; dragging on the blank area creates
	/// a node and dragging from a node to another creates a link; a double-click edits the text
	/// of a node. Each edit is one undo step.
	/// </summary>
	public partial class AddFlow
	{
		private InteractiveAction	action		= InteractiveAction.None;
		private Point				ptDown;		// where the button went down, in pixels
		private Point				ptMouse;	// where the pointer is now, in pixels
		private Item				actionItem;	// the node sized or linked from, the link stretched
		private int					actionHandle;
		private StretchLinkTask		stretchTask;

		public event EventHandler<BeforeAddNodeEventArgs> BeforeAddNode;
		public event EventHandler<AfterAddNodeEventArgs> AfterAddNode;
		public event EventHandler<BeforeChangeOrgEventArgs> BeforeChangeOrg;
		public event EventHandler<BeforeChangeDstEventArgs> BeforeChangeDst;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			// A click on the diagram ends an edition in progress with the text typed.
			if (inPlaceEdition)
				StopEdition(editNode, true);
			Focus();
			ptDown = ptMouse = e.Location;
			PointF pt = PointDeviceToWorld(e.Location);

			// A handle of a selected item comes first, then the top item under the pointer.
			foreach (Item item in selItems)
			{
				actionHandle = HandleAt(item, e.Location);
				if (actionHandle >= 0)
				{
					actionItem = item;
					if (item is Node)
						action = InteractiveAction.Size;
					else
						StartStretch((Link) item);
					return;
				}
			}

			Item hit = null;
			for (int i = items.Count - 1; i >= 0 && hit == null; i--)
			{
				Item item = items[i];
				if (!item.hidden && item.selectable && (item is Node ? ((Node) item).HitTest(pt) : ((Link) item).HitTest(pt)))
					hit = item;
			}
			bool wasSelected = hit != null && hit.selected;
			if (!wasSelected)
				SelectOnly(hit);

			// Blank area: a new node. A node just selected: a new link from it where it may
			// have one. A node selected before: the selected nodes move.
			Node node = hit as Node;
			actionItem = node;
			if (hit == null)
				action = InteractiveAction.Node;
			else if (node == null)
				action = InteractiveAction.None;
			else if (!wasSelected && node.outLinkable)
				action = InteractiveAction.Link;
			else
				action = InteractiveAction.Drag;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (action == InteractiveAction.None)
				return;
			ptMouse = e.Location;
			if (action == InteractiveAction.Stretch)
				StretchTo((Link) actionItem, PointDeviceToWorld(e.Location));
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (action == InteractiveAction.None)
				return;
			ptMouse = e.Location;
			InteractiveAction done = action;
			action = InteractiveAction.None;
			Invalidate();
			if (ptMouse == ptDown)
			{
				// A click on a handle changes nothing, not even by the point it may have added.
				if (done == InteractiveAction.Stretch)
				{
					((Link) actionItem).aptf = ((Link) actionItem).aptf2;
					((Link) actionItem).CalcRect();
				}
				return;
			}

			switch (done)
			{
				case InteractiveAction.Drag:
					MoveSelection();
					break;
				case InteractiveAction.Size:
					((Node) actionItem).Rect = SizedRect((Node) actionItem);
					break;
				case InteractiveAction.Stretch:
					EndStretch((Link) actionItem, PointDeviceToWorld(ptMouse));
					break;
				case InteractiveAction.Node:
					AddNodeInteractive(Rect(PointDeviceToWorld(ptDown), PointDeviceToWorld(ptMouse)));
					break;
				case InteractiveAction.Link:
					Node dst = NodeAt(PointDeviceToWorld(ptMouse));
					if (dst != null && dst != actionItem && dst.inLinkable)
						AddLinkInt(new Link(deflink), (Node) actionItem, dst);
					break;
			}
			actionItem = null;
			UpdateRect();
		}

		/// <summary>
		/// A double-click on a node whose LabelEdit allows it opens the in-place edition.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			action = InteractiveAction.None;
			Node node = NodeAt(PointDeviceToWorld(ptDown));
			if (node != null && node.labelEdit)
				node.BeginEdit();
		}

		// SELECTION

		/// <summary>
		/// Clears the selection and selects the item, if any.
		/// </summary>
		private void SelectOnly(Item item)
		{
			foreach (Item selected in selItems.ToArray())
				if (selected != item)
					selected.Selected = false;
			if (item != null)
				item.Selected = true;
		}

		private Node NodeAt(PointF pt)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Node node = items[i] as Node;
				if (node != null && !node.hidden && node.HitTest(pt))
					return node;
			}
			return null;
		}

		/// <summary>
		/// The handle of a selected item under the pointer, numbered as DrawSelection draws them;
		/// -1 when there is none.
		/// </summary>
		private int HandleAt(Item item, Point pt)
		{
			Graphics grfx = CreateGraphics();
			CoordinatesDeviceToWorld(grfx);
			PointF[] handles;
			Node node = item as Node;
			Link link = item as Link;
			if (node != null)
				handles = node.GetHandlePoints(grfx);
			else if (link.stretchable)
				handles = GetLinkHandlePoints(grfx, link);
			else
				handles = new PointF[0];
			grfx.Dispose();

			for (int i = 0; i < handles.Length; i++)
				if (Math.Abs(handles[i].X - pt.X) <= selGrabSize / 2 + 1 && Math.Abs(handles[i].Y - pt.Y) <= selGrabSize / 2 + 1
					&& (node == null || (i < Node.HandlesNode && IsHandleSizeable(node, i))))
					return i;
			return -1;
		}

		// MOVING AND SIZING NODES

		/// <summary>
		/// The offset of the drag in world units, each axis held back for a node that may not
		/// move that way, and so that no selected node leaves the diagram area.
		/// </summary>
		private PointF DragOffset(List<Node> moved)
		{
			PointF from = PointDeviceToWorld(ptDown);
			PointF to = PointDeviceToWorld(ptMouse);
			PointF offset = new PointF(to.X - from.X, to.Y - from.Y);
			foreach (Node node in moved)
			{
				offset.X = Math.Max(offset.X, -node.rc.Left);
				offset.Y = Math.Max(offset.Y, -node.rc.Top);
			}
			return offset;
		}

		private List<Node> SelectedNodes()
		{
			List<Node> moved = new List<Node>();
			foreach (Item item in selItems)
				if (item is Node)
					moved.Add((Node) item);
			return moved;
		}

		/// <summary>
		/// Moves the selected nodes by the drag, as one undo step. A link between two moved nodes
		/// moves whole; the others follow with the end that touches a moved node.
		/// </summary>
		private void MoveSelection()
		{
			List<Node> moved = SelectedNodes();
			PointF offset = DragOffset(moved);
			bool groupStarted = UndoAllowed && !undo.IsCurrentActionGroup();
			if (groupStarted)
				undo.BeginActionInternal(Action.NodeMove);
			foreach (Node node in moved)
			{
				foreach (Link link in node.aLinks)
				{
					link.drag = moved.Contains(link.org) && moved.Contains(link.dst);
					link.flag = false;
				}
				if (UndoAllowed)
					undo.SubmitTask(new NodePositionTask(node, Action.NodeMove));
			}
			foreach (Node node in moved)
				foreach (Link link in node.aLinks)
					if (link.drag && link.org == node && UndoAllowed)
						undo.SubmitTask(new LinkPositionTask(link));
			foreach (Node node in moved)
			{
				node.b1 = node.xMoveable;
				node.b2 = node.yMoveable;
				node.Move(offset);
			}
			foreach (Node node in moved)
				foreach (Link link in node.aLinks)
					link.drag = false;
			if (groupStarted)
				undo.EndActionInternal();
			IncrementChangedFlag(1);
		}

		/// <summary>
		/// The rectangle of a node that one of its handles is dragged by: the handle's sides move
		/// with the pointer (handles 0 to 7 run from the top left corner to the bottom right one).
		/// </summary>
		private RectangleF SizedRect(Node node)
		{
			PointF from = PointDeviceToWorld(ptDown);
			PointF to = PointDeviceToWorld(ptMouse);
			float dx = to.X - from.X, dy = to.Y - from.Y;
			float left = node.rc.Left, top = node.rc.Top, right = node.rc.Right, bottom = node.rc.Bottom;
			if (actionHandle == 0 || actionHandle == 3 || actionHandle == 5)
				left = Math.Max(0, Math.Min(left + dx, right));
			if (actionHandle == 2 || actionHandle == 4 || actionHandle == 7)
				right = Math.Max(right + dx, left);
			if (actionHandle <= 2)
				top = Math.Max(0, Math.Min(top + dy, bottom));
			if (actionHandle >= 5)
				bottom = Math.Max(bottom + dy, top);
			return RectangleF.FromLTRB(left, top, right, bottom);
		}

		// STRETCHING LINKS

		/// <summary>
		/// Starts the stretch of a link by one of its handles. A handle in the middle of a segment
		/// first adds a point there.
		/// </summary>
		private void StartStretch(Link link)
		{
			action = InteractiveAction.Stretch;
			stretchTask = new StretchLinkTask(link);
			link.aptf2 = (PointF[]) link.aptf.Clone();
			if (link.line.NewPointsAllowed)
			{
				if (actionHandle % 2 == 1)
					link.aptf = link.InsertPointInt(MiddlePoint(link.aptf[actionHandle / 2], link.aptf[actionHandle / 2 + 1]), actionHandle / 2);
				actionHandle = (actionHandle + 1) / 2;
			}
		}

		/// <summary>
		/// Moves the stretched point through the method that keeps the line style, and the labels
		/// of its segment with it.
		/// </summary>
		private void StretchTo(Link link, PointF pt)
		{
			link.InvalidateItem();
			PointF old = link.aptf[actionHandle];
			if (link.line.HVStyle && link.line.orthogonalDynamic && (actionHandle <= 1 || actionHandle >= link.aptf.Length - 2))
				link.UpdateDynaLink(pt, actionHandle);
			else
			{
				if (link.line.HVStyle)
					link.UpdateVHLink(pt, actionHandle);
				else if (link.line.style == LineStyle.Database)
					link.UpdateDatabaseLink(pt, actionHandle);
				else
					link.aptf[actionHandle] = pt;
				// The labels of the two segments that meet at the point follow it.
				link.AdjustLabels2(link.aptf[actionHandle].X - old.X, link.aptf[actionHandle].Y - old.Y, actionHandle - 1);
			}
			link.CalcRect();
			link.InvalidateItem();
		}

		/// <summary>
		/// Ends the stretch. An end dropped on another node moves the link there (BeforeChangeOrg
		/// or BeforeChangeDst may cancel); an end that is not adjusted goes back onto its node.
		/// The whole stretch is one undo step.
		/// </summary>
		private void EndStretch(Link link, PointF pt)
		{
			bool first = actionHandle == 0;
			bool last = actionHandle == link.aptf.Length - 1 && !first;
			Node node = first || last ? NodeAt(pt) : null;
			if (node != null && first && node != link.org && node.outLinkable)
			{
				BeforeChangeOrgEventArgs e = new BeforeChangeOrgEventArgs(link, node);
				if (BeforeChangeOrg != null)
					BeforeChangeOrg(this, e);
				if (!e.Cancel.Cancel)
					link.SetOrgInt(node);
			}
			if (node != null && last && node != link.dst && node.inLinkable)
			{
				BeforeChangeDstEventArgs e = new BeforeChangeDstEventArgs(link, node);
				if (BeforeChangeDst != null)
					BeforeChangeDst(this, e);
				if (!e.Cancel.Cancel)
					link.SetDstInt(node);
			}
			link.Adjust(link.org);
			link.CalcRect();
			link.aptf2 = null;
			if (UndoAllowed)
				undo.SubmitTask(stretchTask);
			stretchTask = null;
			IncrementChangedFlag(1);
		}

		// CREATING ITEMS

		/// <summary>
		/// Adds a node of the defaults in the rectangle drawn. BeforeAddNode may cancel it or change
		/// its rectangle; AfterAddNode follows.
		/// </summary>
		private void AddNodeInteractive(RectangleF rc)
		{
			BeforeAddNodeEventArgs e = new BeforeAddNodeEventArgs(rc);
			if (BeforeAddNode != null)
				BeforeAddNode(this, e);
			if (e.Cancel.Cancel)
				return;
			Node node = new Node(e.Rect, defnode);
			AddNodeInt(node);
			if (AfterAddNode != null)
				AfterAddNode(this, new AfterAddNodeEventArgs(node));
		}

		// DRAWING

		/// <summary>
		/// What the mouse is doing, drawn over the diagram: the outlines of the dragged nodes or of
		/// the sized one, the line of the link being created, the rectangle of the new node.
		/// </summary>
		private void DrawInteraction(Graphics grfx)
		{
			switch (action)
			{
				case InteractiveAction.Drag:
					List<Node> moved = SelectedNodes();
					PointF offset = DragOffset(moved);
					grfx.ResetTransform();
					grfx.TranslateTransform(offset.X * zoom.X - scrollPosition.X, offset.Y * zoom.Y - scrollPosition.Y);
					foreach (Node node in moved)
						node.DrawContour(grfx, zoom);
					break;
				case InteractiveAction.Size:
					CoordinatesDeviceToWorld(grfx);
					((Node) actionItem).Draw(grfx, SizedRect((Node) actionItem), false);
					break;
				case InteractiveAction.Link:
					CoordinatesDeviceToWorld(grfx);
					grfx.DrawLine(Pens.Black, CenterPoint(actionItem.rc), PointDeviceToWorld(ptMouse));
					break;
				case InteractiveAction.Node:
					CoordinatesWorldToDevice(grfx);
					using (Pen pen = new Pen(ForeColor))
					{
						pen.DashStyle = DashStyle.Dot;
						grfx.DrawRectangle(pen, Rectangle.Round(Rect(ptDown, ptMouse)));
					}
					break;
			}
			CoordinatesWorldToDevice(grfx);
		}

		private PointF PointDeviceToWorld(Point pt)
		{
			return new PointF((pt.X + scrollPosition.X) / zoom.X, (pt.Y + scrollPosition.Y) / zoom.Y);
		}
	}
}
