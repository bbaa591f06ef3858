namespace App.Dialogs
{
	internal partial class Vertex
	{
		/// <summary>
		/// The source of the single incoming order; null for a root. A forest gives each vertex at
		/// most one.
		/// </summary>
		internal Vertex GetParent (  )
		{
			return this.InOrders.Count == 0 ? null : ( ( Order ) this.InOrders[0] ).Source;
		} //GetParent

		internal Vertex GetFirstChild (  )
		{
			return this.FirstChild;
		} //GetFirstChild

		internal Vertex GetLeftNeighbor (  )
		{
			return this.LeftNeighbor;
		} //GetLeftNeighbor

		internal bool HasChild (  )
		{
			return this.FirstChild != null;
		} //HasChild

		internal bool HasLeftSibling (  )
		{
			return this.LeftSibling != null;
		} //HasLeftSibling

		internal bool HasRightSibling (  )
		{
			return this.RightSibling != null;
		} //HasRightSibling

		/// <summary>
		/// A vertex without outgoing orders, as CountLeaves counts them.
		/// </summary>
		internal bool IsLeaf (  )
		{
			return this.OutOrders.Count == 0;
		} //IsLeaf
	} //Vertex
} //App.Dialogs
