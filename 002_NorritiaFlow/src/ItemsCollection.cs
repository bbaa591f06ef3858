/*
 * Keeps Item objects in an ordered list whose index Item reads as its z-order, and only code in
 * the same assembly can add, insert or remove entries. Clear and RemoveAt go through internal
 * events. Clear raises ClearColl before CollectionBase empties the list. RemoveAt only raises
 * RemoveAtIndex with the index and leaves the removal to the subscriber.
 */
namespace Norritia.Flow
{
	using System;
	using System.Collections;

	/// <summary>
	/// The ItemsCollection contains a collection of <c>Item</c> objects.
	/// </summary>
	/// <remarks>
	/// It derives from CollectionBase and defines a collection of <c>Item</c> objects.
	/// </remarks>
	public class ItemsCollection : CollectionBase
	{
		internal ItemsCollection ()
		{

		}

		internal delegate void ClearCollEventHandler(object sender, EventArgs e);
		internal delegate void RemoveAtIndexEventHandler(object sender, RemoveAtIndexEventArgs e);

		internal event ClearCollEventHandler ClearColl;
		internal event RemoveAtIndexEventHandler RemoveAtIndex;

		internal virtual void OnClearColl(EventArgs e)
		{
			if (ClearColl != null)
				ClearColl(this, e);
		}

		internal virtual void OnRemoveAtIndex(RemoveAtIndexEventArgs e)
		{
			if (RemoveAtIndex != null)
				RemoveAtIndex(this, e);
		}

		internal int Add (Item item)
		{
			return List.Add (item);
		}

		internal void Insert (int index, Item item)
		{
			List.Insert (index, item);
		}

		internal void Remove (Item item)
		{
			List.Remove (item);
		}

		public bool Contains (Item item)
		{
			return List.Contains (item);
		}

		public int IndexOf (Item item)
		{
			return List.IndexOf (item);
		}

		public void CopyTo (Item[] array, int index)
		{
			List.CopyTo (array, index);
		}

		/// <summary>
		/// With Count 3, index 3 or -1 throws ArgumentOutOfRangeException naming index, and any
		/// index throws when the collection is empty.
		/// </summary>
		public Item this [int index]
		{
			get
			{
				if (index < 0 || index > Count-1)
					throw new ArgumentOutOfRangeException("index");
				return (Item) List[index];
			}
		}

		/// <summary>
		/// CollectionBase.Clear calls this before emptying its inner list, so ClearColl handlers
		/// still see every item.
		/// </summary>
		protected override void OnClear()
		{
			OnClearColl(EventArgs.Empty);
		}

		/// <summary>
		/// Hides the base RemoveAt and removes nothing itself, so with no RemoveAtIndex subscriber
		/// the call has no effect.
		/// </summary>
		public new void RemoveAt(int index)
		{
			OnRemoveAtIndex(new RemoveAtIndexEventArgs (index));
		}
	}

	internal class RemoveAtIndexEventArgs : EventArgs
	{
		private int index;

		internal RemoveAtIndexEventArgs (int index)
		{
			this.index = index;
		}

		internal int Index { get { return index; } }
	}
}
