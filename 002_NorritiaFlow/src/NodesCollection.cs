namespace Norritia.Flow
{
	using System;
	using System.Collections;

	/// <summary>
	/// The NodesCollection contains the <c>Node</c> objects of an AddFlow control.
	/// </summary>
	/// <remarks>
	/// Adding and removing go through the control, so a node added here joins the diagram and a
	/// node removed leaves it with its links. The z-order of the items is kept apart, in
	/// <c>AddFlow.Items</c>.
	/// </remarks>
	public class NodesCollection : CollectionBase
	{
		private AddFlow af;

		internal NodesCollection (AddFlow af)
		{
			this.af = af;
		}

		/// <summary>
		/// Adds the node to the diagram.
		/// </summary>
		public void Add (Node node)
		{
			af.AddNodeInt(node);
		}

		/// <summary>
		/// Removes the node from the diagram, with its links.
		/// </summary>
		public void Remove (Node node)
		{
			af.RemoveNodeInt(node);
			af.UpdateRect();
		}

		public int IndexOf (Node node)
		{
			return InnerList.IndexOf (node);
		}

		public Node this [int index]
		{
			get
			{
				// The index must be from 0 to Count-1; anything else throws.
				if (index < 0 || index > Count-1)
					throw new ArgumentOutOfRangeException("index");
				return (Node) InnerList[index];
			}
		}

		internal void AddInt (Node node)
		{
			InnerList.Add (node);
		}

		internal void RemoveInt (Node node)
		{
			InnerList.Remove (node);
		}

		/// <summary>
		/// Clear removes every node through the control, so the links go with them and the whole
		/// removal undoes in one step.
		/// </summary>
		protected override void OnClear()
		{
			af.ClearNodes();
		}
	}
}
