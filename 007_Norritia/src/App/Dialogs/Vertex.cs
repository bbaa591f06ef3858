/*
 * Per-node working state for the tree layout. The node's original Tag and location are kept so
 * they can be restored. InOrders and OutOrders hold the edges. The other fields are scratch
 * values: a post-order number or layer, a component number, sibling and neighbor links with Prelim
 * and Modifier for layered placement, and Radius, Wedge, Angle and LeafCount for radial placement.
 */
using System.Drawing;
using System.Collections;
using Norritia.Flow;
namespace App.Dialogs
{
	internal partial class Vertex
	{
		internal Node node;
		internal object tag;
		internal ArrayList InOrders;
		internal ArrayList OutOrders;
		internal bool Visited;
		internal int layer;
		internal PointF Center;
		internal PointF OriginalLocation;
		internal SizeF BoxSize;
		internal int ComponentIndex;
		internal float Prelim;
		internal float Modifier;
		internal Vertex FirstChild;
		internal Vertex LeftSibling;
		internal Vertex RightSibling;
		internal Vertex LeftNeighbor;
		internal float Radius;
		internal float Wedge;
		internal float Angle;
		internal int LeafCount;
		public Vertex (  )
		{
			node = null;
			tag = null;
			FirstChild = null;
			LeftSibling = null;
			RightSibling = null;
			LeftNeighbor = null;
			Prelim = 0.0F;
			Modifier = 0.0F;
			Center = PointF.Empty;
			OriginalLocation = PointF.Empty;
			BoxSize = SizeF.Empty;
			ComponentIndex = 0;
			Radius = 0.0F;
			Wedge = 0.0F;
			Angle = 0.0F;
			LeafCount = 0;
			InOrders = new ArrayList (  );
			OutOrders = new ArrayList (  );
			Visited = false;
			layer = 0;
		} //Vertex
	} //Vertex
} //App.Dialogs
