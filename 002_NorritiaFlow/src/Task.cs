/*
 * Implements undo and redo steps for a flow diagram. Each task is built before a node or link
 * changes and records the part it will change; Undo puts that back. Most tasks swap: Undo
 * exchanges the stored value with the current one, so the task then holds what Redo needs, and
 * Redo simply calls Undo again. Adding and removing nodes and links pair opposite graph operations
 * instead, and some of them exchange the saved scroll position as well. A task's group code, when
 * set, takes precedence over its own code in GetCode.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


namespace Norritia.Flow
{
	/// <summary>
    /// Represents an abstract base class whose derived classes represent undo or redo tasks.
    /// </summary>
    public abstract class Task
	{
        /// <summary>
        /// Initializes a new instance of the Task class.
        /// </summary>
		public Task()
		{
			
		}

		/// <summary>
		/// Index of the group this task belongs to, written by SetGroupIndex and read by
		/// GetGroupIndex; nothing else in this class reads it.
		/// </summary>
		int groupIndex;

		/// <summary>
		/// The diagram item the task changes; derived tasks cast it to Node or Link, so it must
		/// hold the type the task expects.
		/// </summary>
		internal Item item;
		internal Item  Item
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}

		/// <summary>
		/// Code shared by a group of tasks; while it stays None the task's own code is the one
		/// reported.
		/// </summary>
		internal Action groupCode = Action.None;
		internal Action  GroupCode
		{
			get
			{
				return groupCode;
			}
			set
			{
				groupCode = value;
			}
		}

		internal Action code = Action.None;
		/// <summary>
		/// Specifies the <see cref="Action"/> specified by the task.
		/// To set the value, use a constructor of one of the derived classes.
		/// </summary>
		public Action Code
		{
			get
			{
					return code;
			}
			set
			{
				code = value;
			}
		}

		/// <summary>
		/// Only a group code ordered after None counts as set. For example, with groupCode None and
		/// code NodeAdd the result is NodeAdd; with any later group code, that group code is
		/// returned instead.
		/// </summary>
		internal Action GetCode()
		{
			if (groupCode > Action.None)
				return groupCode;
			else
				return code;
		}

		internal void SetGroupIndex(int iGroupIndex)
		{
			this.groupIndex = iGroupIndex;
		}

		internal int GetGroupIndex()
		{
			return groupIndex;
		}
		
		/// <summary>
		/// Reapplies to the flow item the modification performed with the task after the flow item has been restored to its previous state.
		/// </summary>
		public virtual void Redo()
        {

        }

		/// <summary>
		/// Restores the flow item modified by the task to the state it had before the modification.
		/// </summary>
		public virtual void Undo()
		{

		}


	}


    internal class AddNodeTask: Task
	{
		AddNodeTask()
		{
		}
		/// <summary>
		/// The diagram that owns the node, read from the item when the task is built.
		/// </summary>
		AddFlow af;
		/// <summary>
		/// Scroll position at construction; each Undo exchanges it with the current position, so
		/// the next Undo gets back the one it replaced.
		/// </summary>
		Point oldPtScroll;

		internal AddNodeTask(Node node)
		{
			this.item = node;
			this.af = this.Item.af;
			oldPtScroll = af.ScrollPosition;
			this.code = Action.NodeAdd;
		}
		public override void Redo()
		{
			Node node = this.item as Node;
			// SkipUndo is saved, forced true while the node is re-added through AddNodeInt, then
			// set back to its earlier value rather than to false, so an outer caller that already
			// had it set keeps its setting.
			bool ss = af.undo.SkipUndo;
			af.undo.SkipUndo = true;
			af.AddNodeInt(node);
			af.undo.SkipUndo = ss;
		}

		public override void Undo()
		{
			Node node = this.item as Node;

			bool ss = af.undo.SkipUndo;
			af.undo.SkipUndo = true;
			af.RemoveNodeInt(node);
			af.undo.SkipUndo = ss;

			// Bounds are recomputed after removal so the diagram extent no longer includes the
			// node before the scroll position is exchanged.
			af.UpdateRect();

			Point ptScroll = af.ScrollPosition;
			af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;

		}
	}

	internal class DeleteNodeTask: Task
	{
		private DeleteNodeTask()
		{
		}

		AddFlow af;
		/// <summary>
		/// Z-order the node had when removed, given by the caller; Undo applies it after AddNodeInt
		/// so the node returns to its earlier stacking position.
		/// </summary>
		int oldZorder;
		Point oldPtScroll;

		internal DeleteNodeTask(Node node, int zorder)
		{
			this.code = Action.NodeRemove;
			this.item = node;
			oldZorder = zorder;
			this.af = this.Item.af;
			oldPtScroll = af.ScrollPosition;
		}
		/// <summary>
		/// Redo removes the node again and exchanges the scroll position; Undo re-adds it and
		/// restores its z-order but leaves scrolling as it is.
		/// </summary>
		public override void Redo()
		{
			Node node = this.item as Node;

			bool ss = af.undo.SkipUndo;
			af.undo.SkipUndo = true;
			af.RemoveNodeInt(node);
			af.undo.SkipUndo = ss;
			af.UpdateRect();

			Point ptScroll = af.ScrollPosition;
			af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;
		}
		public override void Undo()
		{
			Node node = this.item as Node;

			bool ss = af.undo.SkipUndo;
			af.undo.SkipUndo = true;
			af.AddNodeInt(node);
			af.undo.SkipUndo = ss;
			node.SetZOrderInt(oldZorder);
		}
	}

	internal class AddLinkTask: Task
	{
		AddLinkTask()
		{
		}
		AddFlow af;
		private Point oldPtScroll;

		internal AddLinkTask(Link link)
		{
			this.code = Action.LinkAdd;
			this.item = link;
			this.af = this.Item.af;
			oldPtScroll = af.ScrollPosition;
		}
		public override void Redo()
		{
			Link link = this.item as Link;
			// When interactiveEventsOnly is false, a true result from FireBeforeAddLink returns
			// before anything changes; when it is true no events fire at all.
			if(!af.interactiveEventsOnly)
				if(af.FireBeforeAddLink(link.org, link.dst))
					return;
			
			// After the link joins the graph it and its handles are invalidated for repaint, and
			// the diagram bounds are widened by the link's rectangle.
			af.AddLinkToGraph(link);
			link.InvalidateItem();
			link.InvalidateHandles();
			af.UpdateRect2(link.rc);

			Point ptScroll = af.ScrollPosition;
			af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;
			
			if(!af.interactiveEventsOnly)
				af.FireAfterAddLink(link);
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			if(!af.interactiveEventsOnly)
				if(af.FireBeforeRemoveLink(link))
					return;
			// A selected link is deselected before it leaves the graph, and its area is
			// invalidated while it is still there so the old drawing is cleared.
			if(link.selected)
				link.Selected = false;
			link.InvalidateItem();
			af.RemoveLinkFromGraph(link);
			af.UpdateRect();
			if(!af.interactiveEventsOnly)
				af.FireAfterRemoveLink(link);
		}
	}

	internal class DeleteLinkTask: Task
	{
		AddFlow af;
		int oldZorder;
		Point oldPtScroll;
		/// <summary>
		/// Nodes attached to the link at deletion, copied at construction so Redo can give each of
		/// them the link as parent again.
		/// </summary>
		ArrayList children = new ArrayList();

		private DeleteLinkTask()
		{
		}

		internal DeleteLinkTask(Link link, int zorder)
		{
			this.code = Action.LinkRemove;
			foreach (Node node in link.children)
				children.Add(node);
			this.item = link;
			oldZorder = zorder;
			this.af = this.Item.af;
			oldPtScroll = af.ScrollPosition;
		}
		public override void Redo()
		{
			Link link = this.item as Link;
			if(!af.interactiveEventsOnly)
				if(af.FireBeforeRemoveLink(link))
					return;
			if(link.selected)
				link.Selected = false;
			link.InvalidateItem();
			af.RemoveLinkFromGraph(link);
			af.UpdateRect();
			// After removal, each captured child node keeps the link as its parent, so undoing
			// the removal of the children puts them back under it.
			foreach (Node node in children)
				node.parent = link;
			if(!af.interactiveEventsOnly)
				af.FireAfterRemoveLink(link);
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			if(!af.interactiveEventsOnly)
				if(af.FireBeforeAddLink(link.org, link.dst))
					return;
			af.AddLinkToGraph(link);
			// The saved z-order is applied after the link is back in the graph, so it regains its
			// earlier stacking position.
			link.SetZOrderInt(oldZorder);
			af.UpdateRect2(link.rc);

			Point ptScroll = af.ScrollPosition;
			af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;
			
			if(!af.interactiveEventsOnly)
				af.FireAfterAddLink(link);
		}
	}

	internal class NodePositionTask: Task
	{
		private NodePositionTask()
		{
		}

		/// <summary>
		/// Node rectangle from before the move; each Undo exchanges it with the current rectangle.
		/// </summary>
		internal RectangleF oldrc;
		private Point oldPtScroll;
		/// <summary>
		/// Stored end points of attached links whose ends adjust to the node: the last point for
		/// links ending at the node and the first for links starting there, in the order of the
		/// node's link list.
		/// </summary>
		ArrayList apt = new ArrayList();

		internal NodePositionTask(Node node, Action code)
		{
			this.code = code;
			this.item = node;
			this.oldrc = node.RC;
			this.oldPtScroll = node.af.ScrollPosition;

			// A link from the node to itself, with both ends adjusting, adds two entries: its last
			// point first, then its first point.
			foreach (Link link in node.aLinks)
			{
				if (link.dst == node)
					if (link.adjustDst)
						apt.Add(link.aptf[link.aptf.Length-1]);
				if (link.org == node)
					if (link.adjustOrg)
						apt.Add(link.aptf[0]);
			}
		}

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
		
			// Current adjustable end points, gathered in the same order as in the constructor, so
			// entry i here and in apt refer to the same link end.
			ArrayList send = new ArrayList();
			foreach (Link link in node.aLinks)
			{
				if (link.dst == node)
					if (link.adjustDst)
						send.Add(link.aptf[link.aptf.Length-1]);
				if (link.org == node)
					if (link.adjustOrg)
						send.Add(link.aptf[0]);
			}

			node.InvalidateItem();
			// The stored rectangle goes back before links and children are adjusted to it, and the
			// replaced rectangle is kept, so the next call moves the node back again.
			RectangleF rcs = node.rc;
			node.rc = oldrc;
			node.AdjustNodeLinks();
			node.PlaceInsideChildren();

			oldrc = rcs;
			node.InvalidateItem();

			// i walks apt and send together: each stored point is written to its link end, and the
			// point taken before the change replaces it in apt. For HVStyle links ChangePoint is
			// called with the stored point before the array entry is set.
			int i = 0;
			foreach (Link link in node.aLinks)
			{
				if (link.dst == node)
					if (link.adjustDst)
					{
						if (link.line.HVStyle)
							link.ChangePoint(
								link.aptf.Length-1, (PointF) apt[i]);
						link.aptf[link.aptf.Length-1] = 
							(PointF) apt[i];
						apt[i] = send[i];
						i++;
						link.CalcRect();
						link.InvalidateItem();
					}
				if (link.org == node)
					if (link.adjustOrg)
					{
						if (link.line.HVStyle)
							link.ChangePoint(0, (PointF) apt[i]);
						link.aptf[0] = (PointF) apt[i];
						apt[i] = send[i];
						i++;
						link.CalcRect();
						link.InvalidateItem();
					}
			}

			Point ptScroll = node.af.ScrollPosition;
			node.af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;
		}
	}

	
	internal class LinkPositionTask: Task
	{
		private LinkPositionTask()
		{
		}

		internal LinkPositionTask(Link link)
		{
			this.code = Action.LinkMove;
			this.item = link;
			this.aptf = new PointF[link.aptf.Length];
			link.aptf.CopyTo(aptf, 0);
		}

		/// <summary>
		/// Copy of the link's points made at construction, so edits to the link's own array
		/// afterwards do not alter it.
		/// </summary>
		PointF[] aptf;

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			link.Invalidate(true);

			// Whole arrays are exchanged rather than copied; afterwards this task holds the array
			// the link was using, ready for the reverse step.
			PointF[] _aptf = link.aptf;
			link.aptf = aptf;
			aptf = _aptf;

			link.Invalidate(true);
		}
	}

	internal class StretchLinkTask: Task
	{
		StretchLinkTask()
		{
		}

		internal StretchLinkTask(Link link)
		{
			this.code = Action.LinkStretch;
			this.item = link;
			this.aptf = new PointF[link.aptf.Length];
			link.aptf.CopyTo(aptf, 0);
			org = link.org;
			dst = link.dst;
			this.oldPtScroll = link.af.ScrollPosition;

			// The arrays are sized to all children, but only nodes with AttachmentStyle.Item are
			// stored, packed from index 0. For example, with three children of which only the
			// second is item-attached, only index 0 is filled.
			segmentParent = new int[link.children.Count];
			offsetParent = new SizeF[link.children.Count];
			locationChild = new PointF[link.children.Count];
			int i = 0;
			foreach (Node node in link.children)
				if (node.attachmentStyle == AttachmentStyle.Item)
				{
					segmentParent[i] = node.segmentParent;
					offsetParent[i] = node.offsetParent;
					locationChild[i] = node.Location;
					i++;
				}
		}
		/// <summary>
		/// Per item-attached child: the segment index, the offset and the location it had, in child
		/// enumeration order.
		/// </summary>
		int[] segmentParent;
		SizeF[] offsetParent;
		PointF[] locationChild;

		PointF[] aptf;
		Node org;
		Node dst;
		Point oldPtScroll;	

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			link.Invalidate(true);

			PointF[] _aptf = link.aptf;
			Node _org = link.org;
			Node _dst = link.dst;

			link.aptf = aptf;
			aptf = _aptf;

			// Each item-attached child's current values are saved while the stored ones are
			// applied, in the same enumeration order as at construction, so index i names the same
			// node in both passes.
			int[] _segmentParent = new int[link.children.Count];
			SizeF[] _offsetParent = new SizeF[link.children.Count];
			PointF[] _locationChild = new PointF[link.children.Count];
			int i = 0;
			foreach (Node node in link.children)
				if (node.attachmentStyle == AttachmentStyle.Item)
				{
					_segmentParent[i] = node.segmentParent;
					node.segmentParent = segmentParent[i];

					_offsetParent[i] = node.offsetParent;
					node.offsetParent = offsetParent[i];

					_locationChild[i] = node.Location;
					node.SetLocationInt(locationChild[i]);

					i++;
				}
			segmentParent = _segmentParent;
			offsetParent = _offsetParent;
			locationChild = _locationChild;

			// An end node is reset only when it differs from the stored one, and only then is the
			// stored node exchanged; an end the stretch left alone stays as it is.
			if (link.org != org)
			{
				link.SetOrgInt(org);
				org = _org;
			}
			if (link.dst != dst)
			{
				link.SetDstInt(dst);
				dst = _dst;
			}
			
			link.Invalidate(true);

			Point ptScroll = link.af.ScrollPosition;
			link.af.ScrollPosition = oldPtScroll;
			oldPtScroll = ptScroll;
		}
	}

	internal class SetLinkOrgTask: Task
	{
		SetLinkOrgTask()
		{
		}

		internal SetLinkOrgTask(Link link)
		{
			this.code = Action.Org;
			this.item = link;
			this.org = link.org;
		}

		Node org;

		public override void Redo()
		{
			Undo();	
		}

		/// <summary>
		/// Exchanges the link's origin with the stored node through SetOrgInt; two calls in a row
		/// bring the link back to where it started.
		/// </summary>
		public override void Undo()
		{
			Link link = this.item as Link;
			Node _org = link.org;
			link.SetOrgInt(org);
			org = _org;
		}
	}

	internal class SetLinkDstTask: Task
	{
		SetLinkDstTask()
		{
		}

		internal SetLinkDstTask(Link link)
		{
			this.code = Action.Dst;
			this.item = link;
			this.dst = link.dst;
		}


		Node dst;

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			Node _dst = link.dst;
			// Same exchange as for the origin, applied to the destination through SetDstInt.
			link.SetDstInt(dst);
			dst = _dst;
		}
	}

	internal class ReverseLinkTask: Task
	{
		ReverseLinkTask()
		{
		}

		internal ReverseLinkTask(Link link)
		{
			this.code = Action.Reverse;
			this.item = link;
		}

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			// Reversing is its own inverse, so Undo and Redo both reverse the link once more.
			link.Reverse2();
		}
	}


	internal class SetParentTask: Task
	{
		SetParentTask()
		{
		}

		/// <summary>
		/// Typed as Item because a parent can be a link, as DeleteLinkTask shows when it gives
		/// child nodes the link as parent.
		/// </summary>
		Item parent;
		internal SetParentTask(Node node)
		{
			this.code = Action.Parent;
			this.Item = node;
			this.parent = node.parent;
		}

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.Item as Node;  
			Item _parent = node.parent;
			node.SetParentInt(parent);
			parent = _parent;
		}
	}

	internal class LinkPointTask: Task
	{
		LinkPointTask()
		{
		}

		PointF oldPt;
		int idx;

		internal LinkPointTask(Link link, int idx)
		{
			this.code = Action.Points;
			this.item = link;
			this.idx = idx;
			// idx must be a valid index into the link's points; the point's coordinates are read
			// at construction.
			this.oldPt = new PointF(
				link.aptf[this.idx].X, link.aptf[this.idx].Y);
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			link.Invalidate(true);

			PointF _oldPt = link.aptf[idx];
			link.aptf[idx] = oldPt;
			oldPt = _oldPt;

			// The link bounds are recomputed after the point changes, and the invalidation before
			// and after repaints both the old and new areas.
			link.CalcRect();
			link.Invalidate(true);
		}
	}

	internal class NodeImageIndexTask: Task
	{
		NodeImageIndexTask()
		{
		}

		int oldImageIndex;
		RectangleF oldrc;

		internal NodeImageIndexTask(Node node)
		{
			this.code = Action.ImageIndex;
			this.item = node;
			this.oldImageIndex = node.imageIndex;
			this.oldrc = node.RC;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
			int index = node.imageIndex;
			node.imageIndex = oldImageIndex;
			node.InvalidateItem();
			node.InvalidateHandles();
			oldImageIndex = index;

			// The saved rectangle is applied only when the node sizes itself to its image;
			// otherwise only the index is exchanged and oldrc keeps its value from construction.
			if (node.autoSize == AutoSize.NodeToImage)
			{
				node.InvalidateItem();
				RectangleF rs = node.rc;
				node.rc = oldrc;
				node.AdjustNodeLinks();
				oldrc = rs;
				node.InvalidateItem();
			}
		}
	}

	

	internal class ItemFontTask: Task
	{
		ItemFontTask()
		{
		}

		Font oldFont;

		internal ItemFontTask(Item item)
		{
			this.code = Action.Font;
			this.item = item;
			// Font.Clone gives a separate Font, so the stored font does not follow later changes
			// to the item's font; Undo clones the current font the same way before SetFontInt
			// replaces it.
			this.oldFont = (Font) item.font.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Item item = this.item;
            Font _oldFont = (Font)item.font.Clone();
            item.SetFontInt(oldFont);
            oldFont = _oldFont;
		}
	}

	internal class NodeFillColorTask: Task
	{
		NodeFillColorTask()
		{
		}

		Color oldValue;

		internal NodeFillColorTask(Node node)
		{
			this.code = Action.FillColor;
			this.item = node;
			this.oldValue = node.fillColor;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
			// The current color is read before the stored one is set, then becomes the stored
			// value for the next call.
			Color value = node.fillColor; 
			node.fillColor = oldValue;
			node.InvalidateItem();
			oldValue = value;
		}
	}

	internal class NodeGradientColorTask: Task
	{
		NodeGradientColorTask()
		{
		}

		Color oldValue;

		internal NodeGradientColorTask(Node node)
		{
			this.code = Action.GradientColor;
			this.item = node;
			this.oldValue = node.gradientColor;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;

			Color value = node.gradientColor; 
			node.gradientColor = oldValue;
			node.InvalidateItem();
			oldValue = value;
		}
	}

	internal class ItemDrawColorTask: Task
	{
		ItemDrawColorTask()
		{
		}

		Color oldValue; 

		internal ItemDrawColorTask(Item item, Color newColor)
		{
			this.code = Action.DrawColor;
			this.item = item;
			this.oldValue = this.Item.drawColor;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Color value = item.drawColor;
			this.Item.drawColor = oldValue;
			this.Item.InvalidateItem();
			oldValue = value;
		}
	}

	internal class ItemTextColorTask: Task
	{
		ItemTextColorTask()
		{
		}

		Color oldValue; 

		internal ItemTextColorTask(Item item)
		{
			this.code = Action.TextColor;
			this.item = item;
			this.oldValue = this.Item.textColor;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Color value = this.Item.textColor;
			this.Item.textColor = oldValue; 
			this.Item.InvalidateItem();
			oldValue = value;
		}
	}

	internal class NodeStyleTask: Task
	{
		NodeStyleTask()
		{
		}

		/// <summary>
		/// Earlier value of whichever enum property code names, kept as an int so one field serves
		/// every case; the rectangle is saved only for AutoSize, AttachmentStyle and Dock.
		/// </summary>
		int oldStyle; 
		RectangleF oldrc; 

		internal NodeStyleTask(Item item, Action code)
		{
			Node node = item as Node;
			this.code = code;
			this.item = item;

			// A code outside the listed cases stores nothing here, and Undo then changes nothing
			// for it either.
			switch (code)
			{
				case Action.GradientMode:
					this.oldStyle = (int) node.gradientMode;
					break;
				case Action.ImagePosition:
					this.oldStyle = (int) node.imagePosition;
					break;
				case Action.Alignment:
					this.oldStyle = (int) node.alignment;
					break;
				case Action.AutoSize:
					this.oldrc = node.RC; 
					this.oldStyle = (int) node.autoSize;
					break;
				case Action.AttachmentStyle:
					this.oldrc = node.RC; 
					this.oldStyle = (int) node.attachmentStyle;
					break;
				case Action.Dock:
					this.oldrc = node.RC; 
					this.oldStyle = (int) node.dock;
					break;
				case Action.Trimming:
					this.oldStyle = (int) node.trimming;
					break;
			}
		}

		
		public override void Redo()
        {
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
            RectangleF rcs = RectangleF.Empty;
			
			switch (code)
			{
				case Action.GradientMode:
					LinearGradientMode gradientMode = node.gradientMode; 
					node.gradientMode = (LinearGradientMode)oldStyle;
					node.InvalidateItem();
					oldStyle = (int) gradientMode;
					break;
				case Action.ImagePosition:
					ImagePosition imagePosition = node.imagePosition;
					node.imagePosition = (ImagePosition)oldStyle;
					node.InvalidateItem();
					oldStyle = (int) imagePosition;
					break;
				case Action.Alignment:
					Alignment alignment = node.alignment;
					node.alignment = (Alignment)oldStyle;
					node.InvalidateItem();
					oldStyle = (int) alignment;
					break;
				// The setter runs first and the saved rectangle is applied after it, so the node
				// ends at its earlier bounds and its links are adjusted to those bounds.
				case Action.AutoSize:
					AutoSize autoSize = node.autoSize;
					node.SetAutoSizeInt((AutoSize) oldStyle);
					oldStyle = (int) autoSize;
					node.InvalidateItem();
					rcs = node.rc;
					node.rc = oldrc;
					node.AdjustNodeLinks();
					oldrc = rcs;
					node.InvalidateItem();
					break;
				case Action.AttachmentStyle:
					AttachmentStyle attachmentStyle = node.attachmentStyle;
					node.SetAttachmentStyleInt((AttachmentStyle) oldStyle);
					oldStyle = (int) attachmentStyle;
					node.InvalidateItem();
					rcs = node.rc;
					node.rc = oldrc;
					node.AdjustNodeLinks();
					oldrc = rcs;
					node.InvalidateItem();
					break;
				case Action.Dock:
					DockStyle dock = node.dock;
					node.SetDockInt((DockStyle) oldStyle);
					oldStyle = (int) dock;
					node.InvalidateItem();
					rcs = node.rc;
					node.rc = oldrc;
					node.AdjustNodeLinks();
					oldrc = rcs;
					node.InvalidateItem();
					break;
				case Action.Trimming:
					StringTrimming trimming = node.trimming;
					node.trimming = (StringTrimming) oldStyle;
					node.InvalidateItem();
					oldStyle = (int) trimming;
					break;
			}
		}
	}

	internal class LinkStyleTask: Task
	{
		LinkStyleTask()
		{
		}

		int oldStyle; 
		/// <summary>
		/// End point saved with a connection-style change: the first point for the origin case, the
		/// last for the destination case.
		/// </summary>
		PointF pt; 

		internal LinkStyleTask(Item item, Action code)
		{
			Link link = item as Link;
			this.code = code;
			this.item = item;
			int n; 
			switch (code)
			{
				case Action.Jump:
					this.oldStyle = (int) link.jump;
					break;
				case Action.StartCap:
					this.oldStyle = (int) link.startCap;
					break;
				case Action.EndCap:
					this.oldStyle = (int) link.endCap;
					break;
				case Action.ConnectionStyleOrg:
					this.oldStyle = (int) link.connectionStyleOrg;
					this.pt = link.aptf[0];
					break;
				case Action.ConnectionStyleDst:
					n = link.aptf.Length;
					this.oldStyle = (int) link.connectionStyleDst;
					this.pt = link.aptf[n-1];
					break;
			}
		}

		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			// n is read before the switch and is used only in the destination case.
			int n = link.aptf.Length;
			switch (code)
			{
				case Action.Jump:
					Jump jump = link.jump;
					link.jump = (Jump)oldStyle;
					link.InvalidateItem();
					oldStyle = (int) jump;
					break;
				case Action.StartCap:
					LineCap startCap = link.startCap;
					link.startCap = (LineCap)oldStyle;
					link.InvalidateItem();
					oldStyle = (int) startCap;
					break;
				case Action.EndCap:
					LineCap endCap = link.endCap;
					link.endCap = (LineCap)oldStyle;
					link.InvalidateItem();
					oldStyle = (int) endCap;
					break;
				// The end point is exchanged together with the style, so undoing a
				// connection-style change also moves that end of the link back.
				case Action.ConnectionStyleOrg:
					ConnectionStyle styleOrg = link.connectionStyleOrg;
					PointF ptf = link.aptf[0];

					link.connectionStyleOrg = (ConnectionStyle)oldStyle;
					link.aptf[0] = pt;
					link.InvalidateItem();

					oldStyle = (int) styleOrg;
					pt = ptf;
					break;
				case Action.ConnectionStyleDst:
					ConnectionStyle styleDst = link.connectionStyleDst;
					PointF ptf2 = link.aptf[n-1];

					link.connectionStyleDst = (ConnectionStyle)oldStyle;
					link.aptf[n-1] = pt;
					link.InvalidateItem();

					oldStyle = (int) styleDst;
					pt = ptf2;
					break;
			}
		}
	}

	internal class NodeImageLocationTask: Task
	{
		NodeImageLocationTask()
		{
		}

		PointF oldPt; 

		internal NodeImageLocationTask(Node node)
		{
			this.code = Action.ImageLocation;
			this.item = node;
			this.oldPt = node.imageLocation;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
			PointF value = node.imageLocation;
			// The stored location and the current one change places, and the node is invalidated
			// to repaint the image.
			node.imageLocation = oldPt;
			node.InvalidateItem();
			oldPt = value;
		}
	}

	
	internal class ItemDashStyleTask: Task
	{
		ItemDashStyleTask()
		{
		}

		DashStyle oldDashStyle; 

		internal ItemDashStyleTask(Item item)
		{
			this.code = Action.DashStyle;
			this.item = item;
			this.oldDashStyle = this.Item.dashStyle;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			DashStyle value = this.Item.dashStyle; 

			// The style is applied through SetDashStyleInt rather than by writing the field, and
			// the replaced value is kept for the next call.
			item.SetDashStyleInt(oldDashStyle); 
			oldDashStyle = value;
		}
	}

	internal class NodeShapeTask: Task
	{
		NodeShapeTask()
		{
		}

		Shape oldShape;

		internal NodeShapeTask(Node node)
		{
			this.code = Action.Shape;
			this.item = node;
			// The shape is stored through Clone; Undo clones the current shape the same way before
			// SetShapeInt replaces it.
			this.oldShape = (Shape) node.shape.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
			Shape _shape = (Shape) node.shape.Clone();
			node.SetShapeInt(oldShape); 
			oldShape = _shape;
		}
	}


	internal class ItemShadowTask: Task
	{
		ItemShadowTask()
		{
		}

		Shadow oldShadow; 

		internal ItemShadowTask(Item item)
		{
			this.code = Action.Shadow;
			this.item = item;
			this.oldShadow = (Shadow) this.Item.shadow.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			// The current shadow is taken through Clone, and the item is invalidated before
			// SetShadowInt so the area of the old shadow is repainted.
			Shadow value = (Shadow) this.Item.shadow.Clone(); 
			item.InvalidateItem();
			item.SetShadowInt(oldShadow); 
			oldShadow = value;
		}
	}

	
	internal class LinkCustomStartCapTask: Task
	{
		LinkCustomStartCapTask()
		{
		}

		CustomLineCap oldCustomStartCap; 

		internal LinkCustomStartCapTask(Link link)
		{
			this.code = Action.CustomStartCap;
			this.item = link;
			// The cap is stored by reference, without Clone, unlike the arrow tasks below.
			this.oldCustomStartCap = link.customStartCap;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			CustomLineCap _oldCustomStartCap = link.customStartCap;
			// The stored cap and the current one change places, and the link is invalidated to
			// repaint.
			link.customStartCap = (CustomLineCap) oldCustomStartCap; 
			link.InvalidateItem();
			oldCustomStartCap = _oldCustomStartCap;
		}
	}


	internal class LinkCustomEndCapTask: Task
	{
		LinkCustomEndCapTask()
		{
		}

		CustomLineCap oldCustomEndCap; 

		internal LinkCustomEndCapTask(Link link)
		{
			this.code = Action.CustomEndCap;
			this.item = link;
			this.oldCustomEndCap = link.customEndCap;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			CustomLineCap _oldCustomEndCap = link.customEndCap;
			link.customEndCap = (CustomLineCap) oldCustomEndCap; 
			link.InvalidateItem();
			oldCustomEndCap = _oldCustomEndCap;
		}
	}

	internal class LinkArrowDstTask: Task
	{
		LinkArrowDstTask()
		{
		}

		Arrow oldArrow;

		internal LinkArrowDstTask(Link link)
		{
			this.code = Action.ArrowDst;
			this.item = link;
			// The arrow is stored through Clone; each Undo clones the current arrow before
			// SetArrowDstInt applies the stored one.
			this.oldArrow = (Arrow) link.arrowDst.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			Arrow _oldArrow = (Arrow) link.arrowDst.Clone();
			link.SetArrowDstInt((Arrow) oldArrow); 
			oldArrow = _oldArrow;
		}
	}

	internal class LinkArrowOrgTask: Task
	{
		LinkArrowOrgTask()
		{
		}

		Arrow oldArrow;

		internal LinkArrowOrgTask(Link link)
		{
			this.code = Action.ArrowOrg;
			this.item = link;
			// Same clone-and-exchange pattern as the destination arrow, through SetArrowOrgInt.
			this.oldArrow = (Arrow) link.arrowOrg.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			Arrow _oldArrow = (Arrow) link.arrowOrg.Clone();
			link.SetArrowOrgInt((Arrow) oldArrow); 
			oldArrow = _oldArrow;
		}
	}

	internal class LinkArrowMidTask: Task
	{
		LinkArrowMidTask()
		{
		}

		Arrow oldArrow;

		internal LinkArrowMidTask(Link link)
		{
			this.code = Action.ArrowMid;
			this.item = link;
			// Same clone-and-exchange pattern, through SetArrowMidInt.
			this.oldArrow = (Arrow) link.arrowMid.Clone();
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			Arrow _oldArrow = (Arrow) link.arrowMid.Clone();
			link.SetArrowMidInt((Arrow) oldArrow); 
			oldArrow = _oldArrow;
		}
	}

	internal class NodeTextTask: Task
	{
		NodeTextTask()
		{
		}

		string oldValue;
		RectangleF oldrc;

		internal NodeTextTask(Node node)
		{
			this.code = Action.Text;
			this.item = node;
			this.oldValue = node.text;
			this.oldrc = node.RC;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Node node = this.item as Node;
			string value = node.text;
			node.SetTextInt(oldValue);
			oldValue = value;

			// The saved rectangle is applied only when the node sizes itself to its text;
			// otherwise only the text is exchanged.
			if (node.autoSize == AutoSize.NodeToText)
			{
				node.InvalidateItem();
				RectangleF rs = node.rc;
				node.rc = oldrc;
				node.AdjustNodeLinks();
				oldrc = rs;
				node.InvalidateItem();
			}
		}
	}

	internal class ItemTooltipTask: Task
	{
		ItemTooltipTask()
		{
		}

		string oldValue;

		internal ItemTooltipTask(Item item)
		{
			this.code = Action.Tooltip;
			this.item = item;
			this.oldValue = this.Item.tooltip;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			// Only the tooltip string is exchanged; nothing is invalidated.
			string value = this.Item.tooltip;
			this.Item.tooltip = oldValue; 
			oldValue = value;
		}
	}

	internal class LinkTextTask: Task
	{
		LinkTextTask()
		{
		}

		string oldValue;

		internal LinkTextTask(Link link)
		{
			this.code = Action.Text;
			this.item = link;
			this.oldValue = link.text;
		}


		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			Link link = this.item as Link;
			string value = link.text;
			// The text goes through SetTextInt; unlike node text, no rectangle is saved or
			// restored.
			link.SetTextInt (oldValue);
			oldValue = value;
		}
	}

	internal class ItemUrlTask: Task
	{
		ItemUrlTask()
		{
		}

		string oldValue; 

		internal ItemUrlTask(Item item)
		{
			this.code = Action.Url;
			this.item = item;
			this.oldValue = this.Item.url;
		}

		
		public override void Redo()
		{
			Undo();	
		}

		public override void Undo()
		{
			// Only the url string is exchanged; nothing is invalidated.
			string value = this.Item.url;
			this.Item.url = oldValue; 
			oldValue = value;
		}
	}
}
