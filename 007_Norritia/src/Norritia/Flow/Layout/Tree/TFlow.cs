/*
 * Arranges the logical nodes of an AddFlow diagram as a forest of trees, either in layers or
 * radially. Layout builds a Vertex for each logical node and an Order for each usable link. It
 * rejects graphs where a node has two parents or where a cycle exists, then splits the graph into
 * connected trees and places each one to the right of the previous. Placement works in internal
 * coordinates with the root on top; SetPosAll then rotates for the orientation, adds the margin,
 * writes node locations and reshapes links. Node Tags are borrowed to map nodes to vertices and
 * are put back on both success and failure.
 */
using System;
using System.Runtime;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norritia.Flow;
using App.Dialogs;
namespace Norritia.Flow.Layout.Tree
{
	/// <summary>
	/// Licensing is checked once in the constructor; an unlicensed instance still lays out but may
	/// show the about dialog.
	/// </summary>
	[ LicenseProvider( typeof( TFlowLicenseProvider ) ) ]
	public class TFlow : Component
	{
		/// <summary>
		/// Defaults in layout units for the gap between layers and between adjacent boxes; both
		/// setters require positive values.
		/// </summary>
		private const float LayerDistanceDefault = 30F;
		private const float VertexDistanceDefault = 30F;

		private float inter_layer_distance = TFlow.LayerDistanceDefault;
		private float inter_vertex_distance = TFlow.VertexDistanceDefault;
		private Norritia.Flow.Layout.Tree.Orientation orientation = Norritia.Flow.Layout.Tree.Orientation.North;
		private Norritia.Flow.Layout.Tree.DrawingStyle drawing_style = Norritia.Flow.Layout.Tree.DrawingStyle.Layered;
		/// <summary>
		/// All vertices of the current layout, in diagram order; emptied by ClearAll after each run
		/// or failure.
		/// </summary>
		private ArrayList SetVertexs = new ArrayList();
		/// <summary>
		/// Per-level LayerStruct entries indexed by depth. Heights are only ever raised and survive
		/// from one tree to the next within a run, so all trees share layer positions; only the
		/// last-placed vertices are reset per tree.
		/// </summary>
		private ArrayList LayerSet = new ArrayList();
		/// <summary>
		/// Vertices of the tree currently being placed, filled by CollectComponent and emptied
		/// after each tree.
		/// </summary>
		private ArrayList ComponentVertexs = new ArrayList();
		/// <summary>
		/// Count of vertices marked so far by FindComponents; the search stops once it reaches
		/// SetVertexs.Count.
		/// </summary>
		private int index;
		/// <summary>
		/// Next post-order number handed out by NumberVertex.
		/// </summary>
		private int layer;
		/// <summary>
		/// Number of connected trees found; component indexes run from 1 to this value, with 0
		/// meaning unmarked.
		/// </summary>
		private int Levels;
		/// <summary>
		/// Minimum gap between neighboring subtrees, set per tree to 1.25 times the vertex
		/// distance.
		/// </summary>
		private float SubtreeDistance;
		/// <summary>
		/// Running sum of ancestor modifiers passed down during SecondWalk.
		/// </summary>
		private float ModifierSum;
		private SizeF margin_size = new SizeF(40F, 40F);
		private RectangleF BoundingRect = RectangleF.Empty;
		/// <summary>
		/// Placement cursor for trees: Width is where the next tree's left edge goes; Height is
		/// never raised, so all trees share a top edge of 0.
		/// </summary>
		private SizeF LayoutSize = SizeF.Empty;
		/// <summary>
		/// Horizontal gap left between neighboring trees.
		/// </summary>
		private float TreeDistance = 15F;
		private Vertex Root;
		/// <summary>
		/// Radial state shared across RadialPos calls: the last parent and ring radius placed, and
		/// the angle where the next child's wedge starts.
		/// </summary>
		private Vertex LastParent;
		private float LastRadius;
		private float CurrentAngle;
		internal bool isLicensed;
		/// <summary>
		/// Shared by all instances and read only when an instance is constructed, so it must be set
		/// before creating a TFlow to take effect.
		/// </summary>
		private static string licenseKey;
		private System.ComponentModel.Container components;
		internal System.ComponentModel.License license;
		static TFlow (  )
		{
		} //TFlow

		public TFlow (  )
		{
			InitializeComponent (  );
			TestKeyLicense (  );
		} //TFlow

		/// <summary>
		/// LicenseManager.Validate throws when no valid license is found; any failure falls back to
		/// checking the static key, and a null key counts as unlicensed.
		/// </summary>
		private void TestKeyLicense (  )
		{
			this.isLicensed = false;
			try {
				this.license = LicenseManager.Validate ( typeof ( TFlow ), this );
				this.isLicensed = true;
			} // try
			catch {
				this.isLicensed = ( licenseKey != null ? TFlowLicenseProvider.IsValidKey ( licenseKey ) : false );
			} // catch
		} //TestKeyLicense

		/// <summary>
		/// For an unlicensed instance, shows the about dialog modally on roughly one call in seven,
		/// picked by the current tick count; layout proceeds either way.
		/// </summary>
		private void TestKeyLicenseLay (  )
		{
			if ( !this.isLicensed ) {
				if ( DateTime.Now.Ticks % 7L == 0L ) {
					AboutForm form = new AboutForm ( this );
					DialogResult result = form.ShowDialog (  );
				} // if
			} // if
		} //TestKeyLicenseLay

		/// <summary>
		/// Releases the license before the base component is disposed; the field is nulled so a
		/// second dispose skips it.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if ( this.license != null ) {
				this.license.Dispose (  );
				this.license = null;
			} // if
			base.Dispose ( disposing );
		} //Dispose

		private void InitializeComponent (  )
		{
			this.components = new System.ComponentModel.Container (  );
		} //InitializeComponent

		/// <summary>
		/// Write-only; stores the key in the static field read by TestKeyLicense.
		/// </summary>
		public static string LicenseKey {
			set {
				licenseKey = value;
			}
		} //LicenseKey

		[ DefaultValue( typeof( float ), "30" ), Category( "Parameters" ), Description( "Returns or sets the distance between two adjacent layers." ) ]
		public float LayerDistance {
			get {
				return this.inter_layer_distance;
			}
			set {
				// Zero is rejected as well as negatives.
				if ( value <= 0.0F ) {
					throw new TFlowException ( AppResources.LayerDistanceMustBePositive );
				} // if
				this.inter_layer_distance = value;
			}
		} //LayerDistance

		[ DefaultValue( typeof( float ), "30" ), Category( "Parameters" ), Description( "Returns or sets the distance between two adjacent vertices." ) ]
		public float VertexDistance {
			get {
				return this.inter_vertex_distance;
			}
			set {
				// Same rule as LayerDistance: the value must be strictly positive.
				if ( value <= 0.0F ) {
					throw new TFlowException ( AppResources.VertexDistanceMustBePositive );
				} // if
				this.inter_vertex_distance = value;
			}
		} //VertexDistance

		[ DefaultValue( typeof( Norritia.Flow.Layout.Tree.DrawingStyle ), "Layered" ), Category( "Parameters" ), Description( "Returns/sets the tree drawing style." ) ]
		public Norritia.Flow.Layout.Tree.DrawingStyle DrawingStyle {
			get {
				return this.drawing_style;
			}
			set {
				this.drawing_style = value;
			}
		} //DrawingStyle

		[ DefaultValue( typeof( Norritia.Flow.Layout.Tree.Orientation ), "North" ), Category( "Parameters" ), Description( "Returns/sets the layout orientation." ) ]
		public Norritia.Flow.Layout.Tree.Orientation Orientation {
			get {
				return this.orientation;
			}
			set {
				this.orientation = value;
			}
		} //Orientation

		[ Description( "Returns/sets the horizontal and vertical margin size." ) ]
		public SizeF MarginSize {
			get {
				return this.margin_size;
			}
			set {
				// Unlike the distances, a zero margin is allowed; only negative components are
				// rejected.
				if ( value.Width < 0 || value.Height < 0 ) {
					throw new TFlowException ( AppResources.MarginSizeMustBePositive );
				} // if
				this.margin_size = value;
			}
		} //MarginSize

		/// <summary>
		/// May show the about dialog first, then lays out the diagram in place; throws
		/// TFlowException when the logical graph is not a forest.
		/// </summary>
		public void Layout ( Norritia.Flow.AddFlow addflow )
		{
			this.TestKeyLicenseLay (  );
			DoLayout ( addflow );
		} //Layout

		private void DoLayout ( AddFlow addflow )
		{
			this.BuildGraph ( addflow );
			// BuildGraph has replaced each logical node's Tag with its vertex, so on failure the
			// saved tags are written back before the state is cleared and the exception thrown.
			if ( !this.IsForest (  ) ) {
				foreach ( Vertex vertex in this.SetVertexs ) {
					vertex.node.Tag = vertex.tag;
				} // foreach
				this.ClearAll (  );
				throw new TFlowException ( AppResources.RootedTree );
			} // if
			this.FindComponents (  );
			this.LayoutSize = SizeF.Empty;
			// Each tree has its own component index; trees are placed one after another, each
			// shifted right of the last through LayoutSize.
			for ( int level = 1; level <= this.Levels; ++level ) {
				this.CollectComponent ( level );
				this.Root = this.FindRoot (  );
				switch ( this.drawing_style ) {
				case Norritia.Flow.Layout.Tree.DrawingStyle.Layered:
					this.LayeredTree (  );
					break;
				case Norritia.Flow.Layout.Tree.DrawingStyle.Radial:
					this.RadialTree (  );
					break;
				} // switch
				this.ClearComponent (  );
			} // for
			this.SetPosAll ( addflow );
		} //DoLayout

		/// <summary>
		/// Climbs parent links from any vertex of the current tree; this ends because IsForest has
		/// already ruled out cycles.
		/// </summary>
		private Vertex FindRoot (  )
		{
			Vertex root = ( Vertex ) this.ComponentVertexs[0];
			while ( root.GetParent (  ) != null ) {
				root = root.GetParent (  );
			} // while
			return root;
		} //FindRoot

		/// <summary>
		/// A forest here means no vertex has more than one incoming order and no directed cycle
		/// exists. Two links between the same pair give two incoming orders and fail the first
		/// test.
		/// </summary>
		private bool IsForest (  )
		{
			foreach ( Vertex vertex in this.SetVertexs ) {
				if ( vertex.InOrders.Count > 1 ) {
					return false;
				} // if
			} // foreach
			return !this.HasCycle (  );
		} //IsForest

		/// <summary>
		/// Numbers vertices in post-order by depth-first search; without a cycle every edge runs
		/// from a higher number to a lower one, so an edge whose target has the higher number
		/// closes a cycle. For A→B→A starting at A: B gets 0, A gets 1, and edge B→A has target 1
		/// above source 0.
		/// </summary>
		private bool HasCycle (  )
		{
			bool cycle = false;
			this.layer = 0;
			foreach ( Vertex vertex in this.SetVertexs ) {
				if ( !vertex.Visited ) {
					this.NumberVertex ( vertex );
				} // if
			} // foreach
			foreach ( Vertex source in this.SetVertexs ) {
				foreach ( Order order in source.OutOrders ) {
					if ( order.Target.layer > order.Source.layer ) {
						cycle = true;
						break;
					} // if
				} // foreach
				if ( cycle ) {
					break;
				} // if
			} // foreach
			return cycle;
		} //HasCycle

		/// <summary>
		/// Reuses the layer field as the post-order number; a vertex is numbered only after every
		/// vertex reachable from it.
		/// </summary>
		private void NumberVertex ( Vertex vertex )
		{
			vertex.Visited = true;
			foreach ( Order order in vertex.OutOrders ) {
				if ( order.Source == vertex ) {
					if ( !order.Visited ) {
						order.Visited = true;
						Vertex target = order.Target;
						if ( !target.Visited ) {
							this.NumberVertex ( target );
						} // if
					} // if
				} // if
			} // foreach
			vertex.layer = this.layer++;
		} //NumberVertex

		/// <summary>
		/// Two passes are needed because every logical node must hold its vertex in Tag before the
		/// second pass reads the destinations' Tags. Self-loops, non-logical links and links to
		/// non-logical nodes get no order.
		/// </summary>
		private void BuildGraph ( Norritia.Flow.AddFlow addflow )
		{
			foreach ( Norritia.Flow.Node node in addflow.Nodes ) {
				if ( node.Logical ) {
					Vertex vertex = this.CreateVertex ( node );
				} // if
			} // foreach
			foreach ( Norritia.Flow.Node node in addflow.Nodes ) {
				if ( node.Logical ) {
					Vertex source = ( Vertex ) node.Tag;
					foreach ( Link link in node.OutLinks ) {
						if ( link.Logical ) {
							if ( link.Org != link.Dst ) {
								if ( link.Dst.Logical ) {
									Vertex target = ( Vertex ) link.Dst.Tag;
									Order order = this.CreateOrder ( source, target, link );
								} // if
							} // if
						} // if
					} // foreach
				} // if
			} // foreach
		} //BuildGraph

		/// <summary>
		/// Shifts internal centers by the overall bounds so the layout starts at 0,0, rotates or
		/// mirrors them for the orientation (layered only), converts each center to a top-left
		/// corner and adds the margin. For example, center 50,20 with a 40 by 20 box and margin 40
		/// gives location 70,50.
		/// </summary>
		private void SetPosAll ( AddFlow addflow )
		{
			addflow.BeginUpdate (  );
			RectangleF pos = this.GetBounds ();
			foreach ( Vertex vertex in this.SetVertexs ) {
				PointF point = vertex.Center;
				point.X = point.X - pos.Left;
				point.Y = point.Y - pos.Top;
				if ( this.drawing_style == Norritia.Flow.Layout.Tree.DrawingStyle.Layered ) {
					float swap;
					switch ( this.orientation ) {
					case Norritia.Flow.Layout.Tree.Orientation.North:
						#region North
						break;
						#endregion
					// Root goes to the right: x becomes height minus y and y becomes x; the box
					// sides are swapped back, undoing the swap made in CreateVertex.
					case Norritia.Flow.Layout.Tree.Orientation.East:
						#region East
						swap = point.X;
						point.X = pos.Height - point.Y;
						point.Y = swap;
						swap = vertex.BoxSize.Width;
						vertex.BoxSize.Width = vertex.BoxSize.Height;
						vertex.BoxSize.Height = swap;
						break;
						#endregion
					// Root goes to the left: x becomes y and y becomes width minus x.
					case Norritia.Flow.Layout.Tree.Orientation.West:
						#region West
						swap = point.X;
						point.X = point.Y;
						point.Y = pos.Width - swap;
						swap = vertex.BoxSize.Width;
						vertex.BoxSize.Width = vertex.BoxSize.Height;
						vertex.BoxSize.Height = swap;
						break;
						#endregion
					// Mirrors both axes within the bounds, putting the root at the bottom.
					case Norritia.Flow.Layout.Tree.Orientation.South:
						#region South
						point.X = pos.Width - point.X;
						point.Y = pos.Height - point.Y;
						break;
						#endregion
					} // switch
				} // if
				point.X = point.X - vertex.BoxSize.Width / 2F;
				point.Y = point.Y - vertex.BoxSize.Height / 2F;
				point.X = point.X + this.margin_size.Width;
				point.Y = point.Y + this.margin_size.Height;
				vertex.node.Location = new PointF ( point.X, point.Y );
				// Restores the Tag the node had before layout.
				vertex.node.Tag = vertex.tag;
			} // foreach
			// Links between two different nodes are reset to polylines so they follow the moved
			// nodes; self-loops keep their shape and are translated by their node's move.
			foreach ( Vertex vertex in this.SetVertexs ) {
				foreach ( Link link in vertex.node.OutLinks ) {
					if ( link.Logical ) {
						if ( link.Dst.Logical ) {
							if ( link.Org != link.Dst ) {
								#region DiffOrgDst
								link.Line.Style = Norritia.Flow.LineStyle.Polyline;
								if ( link.Points.Count > 2 ) {
									link.Points.Clear (  );
								} // if
								link.AdjustOrg = false;
								link.AdjustDst = false;
								#endregion
							} else {
								#region EqualOrgDst
								// Displacement of the node from where it stood before layout.
								float dx = vertex.node.Location.X - vertex.OriginalLocation.X;
								float dy = vertex.node.Location.Y - vertex.OriginalLocation.Y;
								// End points are moved only when AdjustOrg or AdjustDst holds
								// them where they are; otherwise the link puts them back on its
								// node itself.
								if ( link.AdjustOrg ) {
									PointF first = link.Points[0];
									PointF moved = new PointF ( first.X + dx, link.Points[0].Y + dy );
									link.Points[0] = moved;
								} // if
								// Interior points always move with the node.
								for ( int i = 1; i < link.Points.Count - 1; ++i ) {
									PointF current = link.Points[i];
									PointF shifted = new PointF ( current.X + dx,
																  link.Points[i].Y + dy );
									link.Points[i] = shifted;
								} // for
								if ( link.AdjustDst ) {
									PointF last = link.Points[link.Points.Count - 1];
									PointF end = new PointF ( last.X + dx,
															  link.Points[link.Points.Count - 1].Y + dy );
									link.Points[link.Points.Count - 1] = end;
								} // if
								#endregion
							} // else
						} // if
					} // if
				} // foreach
			} // foreach
			this.ClearAll (  );
			addflow.EndUpdate (  );
		} //SetPosAll

		/// <summary>
		/// Union of all boxes around their centers; the first box seeds the union because a union
		/// with RectangleF.Empty would pull in the point 0,0.
		/// </summary>
		private RectangleF GetBounds (  )
		{
			RectangleF bounds = RectangleF.Empty;
			foreach ( Vertex vertex in this.SetVertexs ) {
				RectangleF rect = new RectangleF (
					vertex.Center.X - vertex.BoxSize.Width / 2F,
					vertex.Center.Y - vertex.BoxSize.Height / 2F,
					vertex.BoxSize.Width, vertex.BoxSize.Height );
				if ( bounds.IsEmpty ) {
					bounds = rect;
				} else {
					bounds = RectangleF.Union ( bounds, rect );
				} // else
			} // foreach
			return bounds;
		} //GetBounds

		/// <summary>
		/// The node's Tag is swapped for the vertex so later passes can find it, with the old Tag
		/// kept in vertex.tag. For East and West the box width and height are swapped so the layout
		/// can always be computed top-down.
		/// </summary>
		private Vertex CreateVertex ( Norritia.Flow.Node node )
		{
			Vertex vertex = new Vertex (  );
			vertex.node = node;
			vertex.tag = node.Tag;
			node.Tag = vertex;
			vertex.OriginalLocation = node.Location;
			RectangleF rect = node.Rect;
			vertex.Center.X = rect.Left + rect.Width / 2F;
			vertex.Center.Y = rect.Top + rect.Height / 2F;
			if ( this.orientation == Norritia.Flow.Layout.Tree.Orientation.North ||
				 this.orientation == Norritia.Flow.Layout.Tree.Orientation.South ) {
				vertex.BoxSize.Width = rect.Width;
				vertex.BoxSize.Height = rect.Height;
			} else {
				vertex.BoxSize.Width = rect.Height;
				vertex.BoxSize.Height = rect.Width;
			} // else
			this.SetVertexs.Add ( vertex );
			return vertex;
		} //CreateVertex

		/// <summary>
		/// Returns null and adds nothing for a missing end or a self-edge; otherwise the order is
		/// appended to both vertices' lists, so child order follows the order of OutLinks.
		/// </summary>
		private Order CreateOrder ( Vertex source, Vertex target, Link link )
		{
			if ( source == null || target == null || source == target ) {
				return null;
			} // if
			Order order = new Order (  );
			order.Source = source;
			order.Target = target;
			order.link = link;
			int outIndex = source.OutOrders.Add ( order );
			int inIndex = target.InOrders.Add ( order );
			return order;
		} //CreateOrder

		/// <summary>
		/// Drops all orders, vertices and the layer table; called after a successful layout and on
		/// the failure path.
		/// </summary>
		private void ClearAll (  )
		{
			foreach ( Vertex vertex in this.SetVertexs ) {
				vertex.InOrders.Clear (  );
				vertex.OutOrders.Clear (  );
			} // foreach
			this.SetVertexs.Clear (  );
			this.LayerSet.Clear (  );
		} //ClearAll

		/// <summary>
		/// Repeatedly takes the first unmarked vertex, opens a new component number and marks
		/// everything connected to it; ends once index, the count of marked vertices, reaches the
		/// vertex total.
		/// </summary>
		private void FindComponents (  )
		{
			this.index = 0;
			this.Levels = 0;
			while ( this.index < this.SetVertexs.Count ) {
				Vertex start = null;
				foreach ( Vertex vertex in this.SetVertexs ) {
					if ( vertex.ComponentIndex == 0 ) {
						++this.Levels;
						start = vertex;
						break;
					} // if
				} // foreach
				if ( start != null ) {
					this.MarkComponent ( start );
				} // if
			} // while
		} //FindComponents

		/// <summary>
		/// Spreads the component number to children and, through GetParent, upward, so a tree is
		/// found whole from any of its vertices; only unmarked vertices are visited, so each is
		/// marked once.
		/// </summary>
		private void MarkComponent ( Vertex vertex )
		{
			vertex.ComponentIndex = this.Levels;
			++this.index;
			foreach ( Order order in vertex.OutOrders ) {
				Vertex target = order.Target;
				if ( target.ComponentIndex == 0 ) {
					this.MarkComponent ( target );
				} // if
			} // foreach
			Vertex parent = vertex.GetParent (  );
			if ( parent != null && parent.ComponentIndex == 0 ) {
				this.MarkComponent ( parent );
			} // if
		} //MarkComponent

		private void CollectComponent ( int level )
		{
			foreach ( Vertex vertex in this.SetVertexs ) {
				if ( vertex.ComponentIndex == level ) {
					this.ComponentVertexs.Add ( vertex );
				} // if
			} // foreach
		} //CollectComponent

		private void ClearComponent (  )
		{
			this.ComponentVertexs.Clear (  );
		} //ClearComponent

		/// <summary>
		/// Sum of the heights of the layers above level plus half the height of layer level.
		/// Heights 20 and 40 give 10 for level 0 and 40 for level 1; SecondWalk adds 30 per level,
		/// putting centers at 10 and 70 and leaving exactly 30 between the boxes.
		/// </summary>
		private float LayerOffset ( int level )
		{
			float offset = 0F;
			int i = 0;
			foreach ( LayerStruct item in this.LayerSet ) {
				if ( i++ == level ) {
					offset += item.layer / 2F;
					break;
				} // if
				offset += item.layer;
			} // foreach
			return offset;
		} //LayerOffset

		/// <summary>
		/// Vertex last placed on the given level, or null when that level has no entry yet;
		/// FirstWalk uses it as the left neighbor.
		/// </summary>
		private Vertex LayerVertex ( int level )
		{
			int i = 0;
			foreach ( LayerStruct item in this.LayerSet ) {
				if ( i++ == level ) {
					Vertex vertex = item.layerv;
					return vertex;
				} // if
			} // foreach
			return null;
		} //LayerVertex

		/// <summary>
		/// Records vertex as the latest on level and raises that level's height to its box height
		/// if taller. Missing levels are appended one at a time while walking up to level, each
		/// seeded with this vertex's height. An empty table gets entry 0 whatever the level; the
		/// first call comes from FirstWalk at the root with level 0.
		/// </summary>
		private void UpdateLayer ( int level, Vertex vertex )
		{
			float height = vertex.BoxSize.Height;
			if ( this.LayerSet.Count == 0 ) {
				#region CaseOne
				LayerStruct first = new LayerStruct (  );
				first.layerv = vertex;
				first.layer = height;
				this.LayerSet.Add ( first );
				#endregion
			} else {
				#region CaseNotOne
				{
					int i = 0;
					while ( i < this.LayerSet.Count ) {
						LayerStruct item = ( LayerStruct ) this.LayerSet[i];
						if ( i == level ) {
							#region Level==n
							item.layerv = vertex;
							if ( item.layer >= height ) {
								break;
							} // if
							item.layer = height;
							return;
							#endregion
						} else {
							#region Others
							if ( i + 1 == this.LayerSet.Count ) {
								LayerStruct added = new LayerStruct (  );
								added.layerv = null;
								added.layer = height;
								int position = this.LayerSet.Add ( added );
							} // if
							#endregion
						} // else
						++i;
					} // while
				}
				#endregion
			} // else
		} //UpdateLayer

		/// <summary>
		/// Forgets the last-placed vertices so one tree's vertices never become another tree's
		/// neighbors; heights are kept.
		/// </summary>
		private void ResetLayers (  )
		{
			foreach ( LayerStruct item in this.LayerSet ) {
				item.layerv = null;
			} // foreach
		} //ResetLayers

		/// <summary>
		/// Half of each box's width, with 0 for a null side; widths 40 and 60 give 50.
		/// </summary>
		private float MeanWidth ( Vertex left, Vertex right )
		{
			float width = 0F;
			if ( left != null ) {
				width += left.BoxSize.Width / 2F;
			} // if
			if ( right != null ) {
				width += right.BoxSize.Width / 2F;
			} // if
			return width;
		} //MeanWidth

		/// <summary>
		/// Finds the first vertex, left to right, that is at depth, with level as the current
		/// vertex's depth; returns null when every branch ends in a leaf sooner. Each child is
		/// tried in turn until one yields a result.
		/// </summary>
		private Vertex GetLeftmost ( Vertex vertex, int level, int depth )
		{
			Vertex leftmost;
			if ( level == depth ) {
				leftmost = vertex;
			} else if ( vertex != null &&
						vertex.IsLeaf (  ) ) {
				leftmost = null;
			} else {
				Vertex child = vertex.GetFirstChild (  );
				leftmost = this.GetLeftmost ( child, level + 1, depth );
				for ( ; leftmost == null && child != null && child.HasRightSibling (); child = child.RightSibling, leftmost = this.GetLeftmost ( child, level + 1, depth ) );
			} // else
			return leftmost;
		} //GetLeftmost

		/// <summary>
		/// After a subtree is placed right of its siblings, walks down its left contour level by
		/// level and compares it with the vertex to its left on the same level. Both are made
		/// absolute by adding the modifiers of their ancestors depth levels up. When they are
		/// closer than SubtreeDistance plus half widths, vertex is pushed right by the shortfall
		/// and the siblings between it and the conflicting ancestor by shrinking shares.
		/// </summary>
		private void Apportion ( Vertex vertex, int level )
		{
			Vertex leftmost = vertex.GetFirstChild (  );
			Vertex neighbor = leftmost.GetLeftNeighbor (  );
			int depth = 1;
			while ( leftmost != null && neighbor != null ) {
				float leftModSum = 0F;
				float rightModSum = 0F;
				Vertex ancestorLeftmost = leftmost;
				Vertex ancestorNeighbor = neighbor;
				int i;
				for ( i = 0; i < depth; ++i ) {
					ancestorLeftmost = ancestorLeftmost.GetParent (  );
					ancestorNeighbor = ancestorNeighbor.GetParent (  );
					leftModSum += ancestorLeftmost.Modifier;
					rightModSum += ancestorNeighbor.Modifier;
				} // for
				float mean = this.MeanWidth ( leftmost, neighbor );
				float move = neighbor.Prelim +
							 rightModSum +
							 this.SubtreeDistance +
							 mean - ( leftmost.Prelim +
									  leftModSum );
				if ( move > 0F ) {
					// count is the number of siblings from vertex leftwards up to, not including,
					// ancestorNeighbor; if the walk runs off the sibling list the conflict lies
					// outside this parent's children and the search stops.
					int count = 0;
					Vertex sibling;
					for ( sibling = vertex; sibling != null && sibling != ancestorNeighbor; sibling = sibling.LeftSibling ) {
						++count;
					} // for
					if ( sibling != null ) {
						// Vertex moves by the full amount and each sibling further left by one
						// portion less: with move 10 and count 2, vertex gets 10 and its left
						// sibling 5.
						float portion = move / count;
						for ( sibling = vertex; sibling != ancestorNeighbor; sibling = sibling.LeftSibling ) {
							sibling.Prelim += move;
							sibling.Modifier += move;
							move -= portion;
						} // for
					} else {
						break;
					} // else
				} // if
				++depth;
				// Next contour vertex: the first child of the current one, or, when it is a leaf,
				// a fresh search from vertex at the new depth.
				leftmost = leftmost == null || !leftmost.IsLeaf (  ) ?
						   ( leftmost == null ? null : leftmost.GetFirstChild (  ) ) :
						   this.GetLeftmost ( vertex, 0, depth );
				neighbor = leftmost == null ? null : leftmost.GetLeftNeighbor (  );
			} // while
		} //Apportion

		/// <summary>
		/// Bottom-up pass giving each vertex a Prelim x relative to its siblings and a Modifier
		/// applied to its whole subtree. A leaf sits a vertex distance plus half widths right of
		/// its left sibling: left at 0, widths 40 and 60, distance 30 give 80. A parent is centered
		/// over its first and last child unless it has a left sibling; then it is placed like a
		/// leaf, Modifier shifts its children under it, and Apportion resolves overlaps to the
		/// left.
		/// </summary>
		private void FirstWalk ( Vertex vertex, int level )
		{
			// Must run before UpdateLayer, which overwrites the level's last-placed vertex with
			// this one.
			vertex.LeftNeighbor = this.LayerVertex ( level );
			this.UpdateLayer ( level, vertex );
			vertex.Modifier = 0F;
			if ( vertex.IsLeaf (  ) ) {
				if ( vertex.HasLeftSibling (  ) ) {
					float width = this.MeanWidth ( vertex.LeftSibling, vertex );
					vertex.Prelim = vertex.LeftSibling.Prelim + this.inter_vertex_distance + width;
				} else {
					vertex.Prelim = 0F;
				} // else
				return;
			}
			Vertex child = vertex.GetFirstChild (  );
			Vertex first = child;
			this.FirstWalk ( first, level + 1 );
			while ( child != null && child.HasRightSibling (  ) ) {
				child = child.RightSibling;
				this.FirstWalk ( child, level + 1 );
			} // while
			// child now holds the last child, so this is the middle of the children's span.
			float midpoint = ( first.Prelim + child.Prelim ) / 2F;
			float mean = this.MeanWidth ( vertex.LeftSibling, vertex );
			if ( vertex != null ) {
				if ( vertex.HasLeftSibling (  ) ) {
					vertex.Prelim = vertex.LeftSibling.Prelim + this.inter_vertex_distance + mean;
					vertex.Modifier = vertex.Prelim - midpoint;
					this.Apportion ( vertex, level );
					return;
				}
			} // if
			vertex.Prelim = midpoint;
		} //FirstWalk

		/// <summary>
		/// Top-down pass: x is Prelim plus the modifiers of all ancestors, and y comes from the
		/// level. ModifierSum is a field, so it is reset from the local copy before each recursive
		/// call: children get this vertex's Modifier added, and the right sibling gets the sum this
		/// vertex started with.
		/// </summary>
		private void SecondWalk ( Vertex vertex, int level )
		{
			vertex.Center.X = vertex.Prelim + this.ModifierSum;
			vertex.Center.Y = level * this.inter_layer_distance
							  + this.LayerOffset ( level );
			float modifierSum = this.ModifierSum;
			if ( vertex != null ) {
				if ( vertex.HasChild (  ) ) {
					modifierSum += vertex.Modifier;
					this.ModifierSum = modifierSum;
					this.SecondWalk ( vertex.GetFirstChild (  ), level + 1 );
					modifierSum -= vertex.Modifier;
				}
			} // if
			if ( vertex != null ) {
				if ( vertex.HasRightSibling (  ) ) {
					this.ModifierSum = modifierSum;
					this.SecondWalk ( vertex.RightSibling, level );
				}
			} // if
		} //SecondWalk

		private void PositionTree ( Vertex root )
		{
			// ResetLayers must come first so the new tree does not take left neighbors from the
			// previous one.
			this.ResetLayers (  );
			this.FirstWalk ( root, 0 );
			this.SecondWalk ( root, 0 );
		} //PositionTree

		/// <summary>
		/// Union of the boxes of root and all its descendants, reached through FirstChild and
		/// RightSibling.
		/// </summary>
		private void ComputeBounds ( Vertex root )
		{
			this.BoundingRect = new RectangleF ( root.Center.X - root.BoxSize.Width / 2F,
												 root.Center.Y - root.BoxSize.Height / 2F,
												 root.BoxSize.Width,
												 root.BoxSize.Height );
			this.AddChildBounds ( root );
		} //ComputeBounds

		private void AddChildBounds ( Vertex vertex )
		{
			for ( Vertex child = vertex.GetFirstChild (  ); child != null; child = child.RightSibling ) {
				RectangleF rect = new RectangleF ( child.Center.X - child.BoxSize.Width / 2F,
												   child.Center.Y - child.BoxSize.Height / 2F,
												   child.BoxSize.Width, child.BoxSize.Height );
				this.BoundingRect = RectangleF.Union ( this.BoundingRect, rect );
				this.AddChildBounds ( child );
			} // for
		} //AddChildBounds

		/// <summary>
		/// Moves the tree so the top-left of its bounding box lands at LayoutSize, then advances
		/// the cursor past it plus TreeDistance; a first tree 100 wide spans 0 to 100 and the next
		/// starts at 115.
		/// </summary>
		private void ShiftComponent (  )
		{
			foreach ( Vertex vertex in this.ComponentVertexs ) {
				vertex.Center.X += this.LayoutSize.Width - this.BoundingRect.Left;
				vertex.Center.Y += this.LayoutSize.Height - this.BoundingRect.Top;
			} // foreach
			this.LayoutSize.Width += this.TreeDistance + this.BoundingRect.Width;
		} //ShiftComponent

		/// <summary>
		/// Hooks vertex in after leftSibling; a null leftSibling makes it its parent's first child.
		/// Called with no parent and no sibling, it only clears the root's LeftSibling.
		/// </summary>
		private void LinkSiblings ( Vertex vertex, Vertex parent, Vertex leftSibling )
		{
			vertex.LeftSibling = leftSibling;
			if ( parent != null ) {
				if ( leftSibling == null ) {
					parent.FirstChild = vertex;
				} // if
			} // if
			if ( leftSibling != null ) {
				leftSibling.RightSibling = vertex;
			} // if
		} //LinkSiblings

		/// <summary>
		/// Builds child and sibling links depth-first from OutOrders, so siblings keep the order of
		/// the node's links.
		/// </summary>
		private void LayeredLink ( Vertex vertex )
		{
			Vertex previous = null;
			foreach ( Order order in vertex.OutOrders ) {
				Vertex child = order.Target;
				this.LinkSiblings ( child, vertex, previous );
				this.LayeredLink ( child );
				previous = child;
			} // foreach
		} //LayeredLink

		private void LayeredTree (  )
		{
			if ( this.Root == null ) {
				return;
			} // if
			this.ModifierSum = 0F;
			// 1.25 times the vertex distance, e.g. 37.5 for the default 30. Sibling links must
			// exist before PositionTree, and bounds must be taken after it for the shift.
			this.SubtreeDistance = 5F * this.inter_vertex_distance / 4F;
			this.LinkSiblings ( this.Root, null, null );
			this.LayeredLink ( this.Root );
			this.PositionTree ( this.Root );
			this.ComputeBounds ( this.Root );
			this.ShiftComponent (  );
		} //LayeredTree

		/// <summary>
		/// Places the root at the origin with the full circle as its wedge, fans descendants out on
		/// rings one layer distance apart, then shifts the tree into place.
		/// </summary>
		private void RadialTree (  )
		{
			if ( this.Root == null ) {
				return;
			} // if
			int leaves = this.CountLeaves ( this.Root );
			this.Root.Radius = 0F;
			this.Root.Wedge = 2F * (float)Math.PI;
			this.Root.Angle = 0F;
			this.Root.Center = PointF.Empty;
			this.LastParent = this.Root;
			this.RadialPos ( this.Root );
			this.RadialBounding ();
		} //RadialTree

		/// <summary>
		/// Leaf counts set how much of a parent's wedge each child gets. A childless child counts
		/// 1, an inner vertex sums its children, and a root with no children ends at 0.
		/// </summary>
		private int CountLeaves ( Vertex vertex )
		{
			int count = 0;
			foreach ( Order order in vertex.OutOrders ) {
				Vertex child = order.Target;
				if ( child.OutOrders.Count == 0 ) {
					++count;
					child.LeafCount = 1;
				} else {
					count += this.CountLeaves ( child );
				} // else
			} // foreach
			vertex.LeafCount = count;
			return count;
		} //CountLeaves

		/// <summary>
		/// Each child goes one ring further out and gets a wedge proportional to its leaves, capped
		/// at 2·acos(parentRadius/childRadius). For a root with two single-leaf children, each
		/// share is π and the cap is 2·acos(0) = π. All children of parent are placed before any
		/// grandchildren.
		/// </summary>
		private void RadialPos ( Vertex parent )
		{
			foreach ( Order order in parent.OutOrders ) {
				Vertex child = order.Target;
				child.Radius = parent.Radius + this.inter_layer_distance;
				float share = child.LeafCount / (float)parent.LeafCount * parent.Wedge;
				float limit = (float)( 2 * Math.Acos ( parent.Radius / child.Radius ) );
				child.Wedge = Math.Min ( share, limit );
				// The angle restarts at the start edge of the parent's wedge whenever the parent
				// or ring differs from the last child placed, so siblings of one parent sit side
				// by side.
				if ( this.LastRadius != child.Radius || parent != this.LastParent ) {
					this.CurrentAngle = parent.Angle - parent.Wedge / 2F;
				} // if
				child.Angle = this.CurrentAngle + child.Wedge / 2F;
				// Angle 0 points along negative x from the root; angle π/2 at radius 30 gives
				// 0,30.
				child.Center.X = this.Root.Center.X - (float)Math.Cos ( child.Angle )
								 * child.Radius;
				child.Center.Y = this.Root.Center.Y + (float)Math.Sin ( child.Angle )
								 * child.Radius;
				this.CurrentAngle += child.Wedge;
				this.LastRadius = child.Radius;
				this.LastParent = parent;
			} // foreach
			foreach ( Order order in parent.OutOrders ) {
				Vertex child = order.Target;
				this.RadialPos ( child );
			} // foreach
		} //RadialPos

		/// <summary>
		/// Same shift and cursor advance as ShiftComponent, with bounds taken from every vertex of
		/// the tree.
		/// </summary>
		private void RadialBounding (  )
		{
			this.BoundingRect = RectangleF.Empty;
			foreach ( Vertex vertex in this.ComponentVertexs ) {
				RectangleF rect = new RectangleF ( vertex.Center.X - vertex.BoxSize.Width / 2F,
												   vertex.Center.Y - vertex.BoxSize.Height / 2F,
												   vertex.BoxSize.Width, vertex.BoxSize.Height );
				this.BoundingRect = RectangleF.Union ( this.BoundingRect, rect );
			} // foreach
			foreach ( Vertex vertex in this.ComponentVertexs ) {
				vertex.Center.X += this.LayoutSize.Width - this.BoundingRect.Left;
				vertex.Center.Y += this.LayoutSize.Height - this.BoundingRect.Top;
			} // foreach
			this.LayoutSize.Width += this.TreeDistance + this.BoundingRect.Width;
		} //RadialBounding
	} //TFlow
} //Norritia.Flow.Layout.Tree
