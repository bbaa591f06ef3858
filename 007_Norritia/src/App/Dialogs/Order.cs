/*
 * A directed edge from Source to Target, with its originating link and a flag for the cycle
 * search.
 */
using Norritia.Flow;
namespace App.Dialogs
{
	internal class Order
	{
		internal Link link;
		internal Vertex Source;
		internal Vertex Target;
		internal bool Visited;
		public Order (  )
		{
			link = null;
			Source = null;
			Target = null;
			Visited = false;
		} //Order
	} //Order
} //App.Dialogs
