namespace Norritia.Flow
{
	using System;
	using System.Linq;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Printing;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	using Norritia.Flow.Properties;

	/// <summary>
	/// The <c>Item</c> class is the base class for the <c>Node</c> and <c>Link</c> classes.
	/// </summary>
	public abstract class Item : MarshalByRefObject
	{
		internal AddFlow			af;
		internal Font				font		= Control.DefaultFont;
		internal string			text;
		internal string			tooltip;
		internal string			url;
		internal object			tag;
		internal PropertyBag		propertyBag;
		internal Task				task;
		internal RectangleF		rc;

		// ADDITIONAL PROPERTIES

		internal bool				logical				= true;
		internal bool				hidden;
		internal bool				selectable			= true;
		internal bool				ownerDraw;
		internal bool				selected;
		internal bool				visited;
		internal bool				flag;
		internal bool				drag;
		internal bool				highlightChildren	= true;
		internal bool				removeChildren		= true;

		internal Color				drawColor;
		internal Color				textColor;
		internal int				drawWidth;
		internal DashStyle			dashStyle;
		internal BackMode			backMode;
		internal Shadow			shadow;
		internal ChildrenCollection children;

		// UTILITY FIELDS

		internal int indexSerial = -1;	// used in serialization

		/// <summary>
		/// The constructor of the <c>Item</c> class.
		/// </summary>
		/// <remarks>
		/// This is an abstract class that cannot be directly instantiated.
		/// </remarks>
		public Item()
		{
			// The property bag and children are created for each item, so they are never null,
			// even before the item is added to a control.
			propertyBag	= new PropertyBag(this);
			children		= new ChildrenCollection(this);
			// Clearing Children removes each child node through the control instead of only
			// emptying the list.
			children.ClearColl += childs_ClearColl;
		}

		// METHODS

		/// <summary>
		/// Used to scroll the item (scrolling position) so that it is entirely in view.
		/// </summary>
		/// <remarks>
		/// If the size of the item in pixels is smaller than the size of the control, the entire item is put in view.
		/// </remarks>
		public void BringIntoView()
		{
			// An item not yet in a control has no view to scroll, so nothing happens.
			if (!Existing)
				return;
			Rectangle seeLimit = af.GetClientRectangleInWorldCoordinates();
			PointF centerPoint = AddFlow.CenterPoint(rc);
			// Subtracting half the visible size from the item's centre gives the world point that
			// should become the top-left of the view, which centres the item.
			centerPoint = new PointF (centerPoint.X - seeLimit.Width/2, centerPoint.Y - seeLimit.Height/2);
			RectangleF scrollAbleArea = RectangleF.FromLTRB (0, 0, centerPoint.X, centerPoint.Y);
			// The scroll position is reset to the origin before converting, so the world-to-device
			// mapping of the graphics has no scroll offset in it.
			af.ScrollPosition = Point.Empty;
			Graphics grfx = af.CreateGraphics();
			af.CoordinatesDeviceToWorld(grfx);
			// The rectangle from the origin to the target point is converted to device units; its
			// far corner is the scroll position in pixels, including any zoom.
			scrollAbleArea = AddFlow.RectWorldToDevice(grfx, scrollAbleArea);
			// The graphics created above must be disposed here because it holds a native handle.
			grfx.Dispose();
			centerPoint = new PointF ((float) scrollAbleArea.Right, (float) scrollAbleArea.Bottom);
			af.ScrollPosition = Point.Round(centerPoint);
		}

		/// <summary>
		/// Inavilidates the item so that it is repainted in the next refresh cycle.
		/// </summary>
		/// <remarks>
		/// Useful if properties are changed underlying - e.g. if the text has changed.
		/// </remarks>
		public void Refresh()
		{
			// Repainting needs the control, so a detached item does nothing.
			if (!Existing)
				return;
			InvalidateItem();
			// Handles are invalidated separately because they can reach beyond the item's own
			// rectangle.
			InvalidateHandles();
		}

		// PROPERTIES

		/// <summary>
		/// Returns the control belonging to this item.
		/// </summary>
		[Browsable(false)]
		public AddFlow AddFlow
		{
			get { return af; }
		}

		/// <summary>
		/// Returns the collection of children used for the item.
		/// </summary>
		[Category("Data")]
		[Description("Returns the collection of children used for the item")]
		public ChildrenCollection Children
		{
			// A detached item returns null, not its collection, so callers must check before use.
			get { return Existing ? children : null; }
		}

		/// <summary>
		/// Returns/sets a flag indicating if the children are highlighted when the item is selected.
		/// </summary>
		[Category("Behavior")]
		[Description("Returns/sets a flag indicating if the children are highlighted when the item is selected")]
		[DefaultValue(true)]
		public bool HighlightChildren
		{
			get { return highlightChildren; }
			set
			{
				// Every setter of this shape follows the same rule: no change means no undo task,
				// no repaint and no changed counter. A detached item only stores the value,
				// because it has no control, undo stack or view.
				if (highlightChildren != value)
				{
					if (!Existing)
					{
						highlightChildren = value;
						return;
					}
					// The undo task is submitted before the field changes, so it records the old
					// value.
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.HighlightChildren));
					highlightChildren = value;
					InvalidateItem();
					// Each accepted change adds one to the control's changed counter.
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets a flag indicating if the children are removed when the item is removed.
		/// </summary>
		[Category("Behavior")]
		[Description("Returns/sets a flag indicating if the children are removed when the item is removed")]
		[DefaultValue(true)]
		public bool RemoveChildren
		{
			get { return removeChildren; }
			set
			{
				if (removeChildren != value)
				{
					if (!Existing)
					{
						removeChildren = value;
						return;
					}
					// No repaint here, since this flag only matters when the item is removed.
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.RemoveChildren));
					removeChildren = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets a flag indicating if the item is selected or not.
		/// </summary>
		[Category("Behavior")]
		[Description("Returns/sets a flag indicating if the item is selected or not")]
		[DefaultValue(false)]
		public bool Selected
		{
			get { return selected ; }
			set
			{
				// An item that has been made unselectable can still be deselected, so
				// SetSelectableInt can clear a current selection; it can never be newly selected.
				if (!selectable && !selected)
					return;
				if (selected != value)
				{
					// The flag is set before the selection list changes, so handlers and repaints
					// triggered below already see the new state. A detached item only stores it,
					// and joins the selection when it is added to a control.
					selected = value;
					if (!Existing)
						return;
					if (selected)
						af.selItems.Add(this);
					else
						af.selItems.Remove(this);
					// Children are repainted because their look depends on the parent's selection
					// when HighlightChildren is on. The loop casts each child to Node, matching
					// what ChildrenCollection accepts.
					foreach (Node child in children)
						child.InvalidateItem();
					af.SetSelChangedFlag(true);
					InvalidateHandles();
					// When this item leaves the selection, the item now first in the selection
					// list has its handles repainted, since its handles may be drawn differently
					// once it leads the selection.
					if (!selected && af.selItems.Count > 0 && af.selItems[0] != this)
						af.selItems[0].InvalidateHandles();
					// The selection-change event goes out only when the control allows it, so bulk
					// selection changes can run without one event per item.
					if (af.sendSelectionChangeEvent)
						af.FireSelectionChange(this);
				}
			}
		}

		/// <summary>
		/// Returns true if any part of the item is in the viewable area of the control.
		/// </summary>
		[Category("Layout")]
		[Description("Returns true if any part of the item is in the viewable area of the control")]
		public bool IsInView
		{
			get
			{
				// Intersect returns an empty rectangle when there is no overlap. This reads af
				// directly, so it needs the item to be in a control.
				RectangleF seeInItem = RectangleF.Intersect(af.GetClientRectangleInWorldCoordinates(), rc);
				return !seeInItem.IsEmpty;
			}
		}

		/// <summary>
		/// Returns/sets the z-order index of the item.
		/// </summary>
		/// <remarks>
		/// The z-order determines the order in which the items are drawn on top of each other.
		/// </remarks>
		[Category("Layout")]
		[Description("Returns/sets the z-order index of the item")]
		public int ZOrder
		{
			get { return GetZOrder(); }
			set { SetZOrder(value); }
		}

		/// <summary>
		/// Determines whether the item (node or link) is in the “logical” flow.
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the item (node or link) is in the “logical” flow")]
		public bool Logical
		{
			get { return logical; }
			set
			{
				if (logical != value)
				{
					if (!Existing)
					{
						logical = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.Logical));
					logical = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the item is visible or hidden.
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the item is visible or hidden")]
		public bool Hidden
		{
			get { return hidden; }
			set
			{
				if (hidden != value)
				{
					if (!Existing)
					{
						hidden = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.Hidden));
					hidden = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the item selectable by clicking on it with the mouse or unselectable (readonly or inactive).
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the item selectable by clicking on it with the mouse or unselectable (readonly or inactive)")]
		public bool Selectable
		{
			get { return selectable; }
			set
			{
				if (selectable != value)
				{
					if (!Existing)
					{
						selectable = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.Selectable));
					SetSelectableInt(value);
					af.IncrementChangedFlag(1);
				}
			}
		}
		/// <summary>
		/// Applies Selectable without recording undo or raising the changed counter, so undo can
		/// restore the value. Handles are invalidated before the flag drops, while they are still
		/// drawn as selectable, and a selected item is then deselected.
		/// </summary>
		internal void SetSelectableInt(bool newValue)
		{
			if (!newValue)
				InvalidateHandles();
			selectable = newValue;
			if (!selectable && selected)
				Selected = false;
		}

		/// <summary>
		/// Determines whether you want to provide custom drawing for this item.
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether you want to provide custom drawing for this item")]
		public bool OwnerDraw
		{
			get { return ownerDraw; }
			set
			{
				if (ownerDraw != value)
				{
					if (!Existing)
					{
						ownerDraw = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemFlagTask(this, Action.OwnerDraw));
					ownerDraw = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Determines whether the background remains untouched or if it is filled with the current background color before the text of the item.
		/// </summary>
		[Category("Appearance")]
		[Description("Determines whether the background remains untouched or if it is filled with the current background color before the text of the item")]
		public BackMode BackMode
		{
			get { return backMode; }
			set
			{
				if (backMode != value)
				{
					if (!Existing)
					{
						backMode = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemBackModeTask(this));
					backMode = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the pen color used to draw the item.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the pen color used to draw the item")]
		public Color DrawColor
		{
			get { return drawColor; }
			set
			{
				if (drawColor != value)
				{
					if (!Existing)
					{
						drawColor = value;
						return;
					}
					// Unlike the other undo tasks, this one is also given the new colour.
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemDrawColorTask(this, value));
					drawColor = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the pen color used to display the item text.
		/// </summary>
		[Category("Appearance")]
		[Description("Returns/sets the pen color used to display the item text")]
		public Color TextColor
		{
			get { return textColor; }
			set
			{
				if (textColor != value)
				{
					if (!Existing)
					{
						textColor = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemTextColorTask(this));
					textColor = value;
					InvalidateItem();
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the tooltip associated with the item.
		/// </summary>
		[Category("Data")]
		[Description("Returns/sets the tooltip associated with the item")]
		public string Tooltip
		{
			get { return tooltip; }
			set
			{
				if (tooltip != value)
				{
					if (!Existing)
					{
						tooltip = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemTooltipTask(this));
					tooltip = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets the url associated with the item.
		/// </summary>
		/// <remarks>
		/// This is a user (string) property and can be used for hyperlinks to external resources.
		/// </remarks>
		[Category("Data")]
		[Description("Returns/sets the url associated with the item")]
		public string Url
		{
			get { return url; }
			set
			{
				if (url != value)
				{
					if (!Existing)
					{
						url = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new ItemUrlTask(this));
					url = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns/sets a reference to an object associated to the item.
		/// </summary>
		/// <remarks>
		/// This is an object (reference) property and can be used for attaching additional information.
		/// </remarks>
		[Category("Data")]
		[Description("Returns/sets a reference to an object associated to the item")]
		public Object Tag
		{
			get { return tag; }
			set
			{
				// Tags are compared by reference, so assigning an equal but separate object still
				// counts as a change and is recorded for undo.
				if (tag != value)
				{
					if (!Existing)
					{
						tag = value;
						return;
					}
					if (af.UndoAllowed)
						af.undo.SubmitTask(new TagTask(this));
					tag = value;
					af.IncrementChangedFlag(1);
				}
			}
		}

		/// <summary>
		/// Returns the PropertyBag instance associated to the item.
		/// </summary>
		[Category("Data")]
		[Description("Returns the PropertyBag instance associated to the item")]
		public PropertyBag Properties
		{
			get { return propertyBag; }
		}

		// ABSTRACT PROPERTIES

		/// <summary>
		/// Return the text associated with the item.
		/// </summary>
		public abstract string Text { get; set; }

		/// <summary>
		/// Return the font assoicated with the item.
		/// </summary>
		public abstract Font Font { get; set; }

		/// <summary>
		/// Returns/sets the draw width used to draw the item in pixels.
		/// </summary>
		public abstract int DrawWidth { get; set; }

		/// <summary>
		/// Returns/sets the dash style used to draw the item.
		/// </summary>
		public abstract DashStyle DashStyle { get; set; }

		/// <summary>
		/// Returns/sets a flag determining the shadow for the item.
		/// </summary>
		public abstract Shadow Shadow { get; set; }

		// INTERNAL PROPERTIES

		internal bool Existing
		{
			// An item belongs to a control only while af is set; every guarded member checks this.
			get { return af != null; }
		}

		internal RectangleF RC
		{
			get { return rc; }
			set { rc = value; }
		}

		// INTERNAL METHODS

		internal abstract void Draw(Graphics grfx);
		internal abstract void DrawContour(Graphics grfx, Zoom zoom);
		internal int GetZOrder()
		{
			// The z-order is the item's index in the control's item list; a later index is drawn
			// later, so it appears on top.
			return af.items.IndexOf(this);
		}
		internal void SetZOrder(int newValue)
		{
			// An empty list has no valid index, so the call does nothing rather than throw.
			if (af.items.Count == 0)
				return;
			// Valid range is 0 to Count-1. With 5 items, 4 moves the item to the top and 5 throws.
			if (newValue < 0 || newValue >= af.items.Count)
				throw new ArgumentOutOfRangeException();
			if (GetZOrder() != newValue)
			{
				// The undo task is submitted before the move, so it can capture the old index.
				if (af.UndoAllowed)
					af.undo.SubmitTask(new ZOrderIndexTask(this));
				SetZOrderInt(newValue);
				af.IncrementChangedFlag(1);
			}
		}
		/// <summary>
		/// Remove then Insert works because Insert uses the index after removal. Moving item 1 of 5
		/// to index 3 leaves it at position 3 in the final list. No undo or changed counter here,
		/// so undo can call this directly.
		/// </summary>
		internal void SetZOrderInt(int newValue)
		{
			af.items.Remove(this);
			af.items.Insert(newValue, this);
			InvalidateItem();
		}
		internal abstract void InvalidateHandles();
		internal abstract void InvalidateItem();

		internal abstract void SetFontInt(Font newValue);
		internal abstract void SetDashStyleInt(DashStyle newValue);
		internal abstract void SetShadowInt(Shadow newValue);
		internal abstract void SetDrawWidthInt(int newValue);

		// ABSTRACT METHODS

		/// <summary>
		/// <c>Item.ShouldSerializeHidden</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>Hidden</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeHidden();

		/// <summary>
		/// <c>Item.ShouldSerializeSelectable</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>Selectable</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeSelectable();

		/// <summary>
		/// <c>Item.ShouldSerializeOwnerDraw</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>OwnerDraw</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeOwnerDraw();

		/// <summary>
		/// <c>Item.ShouldSerializeBackMode</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>BackMode</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeBackMode();

		/// <summary>
		/// <c>Item.ShouldSerializeDrawColor</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>DrawColor</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeDrawColor();

		/// <summary>
		/// <c>Item.ShouldSerializeTextColor</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>TextColor</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeTextColor();

		/// <summary>
		/// <c>Item.ShouldSerializeTooltip</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>Tooltip</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeTooltip();

		/// <summary>
		/// <c>Item.ShouldSerializeUrl</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>Url</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeUrl();

		/// <summary>
		/// <c>Item.ShouldSerializeHighlightChildren</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>HighlightChildren</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeHighlightChildren();

		/// <summary>
		/// <c>Item.ShouldSerializeRemoveChildren</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>RemoveChildren</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeRemoveChildren();

		/// <summary>
		/// <c>Item.ShouldSerializeLogical</c> determines whether a parent (such as <c>LinkItem</c> or <c>NodeItem</c>) should serialize the <c>Logical</c> property.
		/// </summary>
		/// <remarks>
		/// It is used by .NET to determine if the property should persist to a serialized form of the object. It returns <c>True</c> if the property should be serialized.
		/// </remarks>
		public abstract bool ShouldSerializeLogical();

		// PRIVATE METHODS

		private void childs_ClearColl(object sender, EventArgs e)
		{
			// The loop runs from the end because each removal may take the child out of this
			// collection, which would shift lower indices.
			for (int i = children.Count-1; i >= 0; i--)
				af.RemoveNodeInt(children[i]);
		}

		// COLLECTIONS

		/// <summary>
		/// ChildrenCollection
		/// </summary>
		public class ChildrenCollection : CollectionBase
		{
			private Item item;

			private ChildrenCollection ()
			{}

			internal ChildrenCollection (Item item)
			{
				this.item = item;
			}

			internal delegate void ClearCollEventHandler(object sender, EventArgs e);

			internal event ClearCollEventHandler ClearColl;

			internal virtual void OnClearColl(EventArgs e)
			{
				if (ClearColl != null)
					ClearColl(this, e);
			}

			internal int Add (Node node)
			{
				return List.Add (node);
			}

			internal void Insert (int index, Node node)
			{
				List.Insert (index, node);
			}

			internal void Remove (Node node)
			{
				List.Remove (node);
			}

			public bool Contains (Node node)
			{
				return List.Contains (node);
			}

			public Node this [int index]
			{
				get
				{
					// Out-of-range indices, including any index on an empty collection, throw with
					// the parameter name "index".
					if (index < 0 || index > Count-1)
						throw new ArgumentOutOfRangeException("index");
					return (Node) List[index];
				}
			}

			public int IndexOf (Node node)
			{
				return List.IndexOf (node);
			}

			public void CopyTo (Node[] array, int index)
			{
				List.CopyTo (array, index);
			}

			/// <summary>
			/// Clear on this collection is handed to the owning item instead of dropping nodes
			/// silently.
			/// </summary>
			protected override void OnClear()
			{
				OnClearColl(EventArgs.Empty);
			}
		}
	}
}
