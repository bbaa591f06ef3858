using System.Collections.Generic;

namespace Norritia.Flow
{
	/// <summary>
	/// A set of named user values attached to an item (see <see cref="Item.Properties"/>).
	/// </summary>
	public class PropertyBag : Dictionary<string, object>
	{
		private Item item;

		internal PropertyBag(Item item)
		{
			this.item = item;
		}
	}
}
