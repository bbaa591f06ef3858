/*
 * One level of the layered layout: its tallest box height and the vertex last placed on it.
 */
using Norritia.Flow;
using Norritia.Flow.Layout.Tree;
namespace App.Dialogs
{
	internal class LayerStruct
	{
		internal Vertex layerv;
		internal float layer;

		internal LayerStruct (  )
		{
			this.layer = 0;
			this.layerv = null;
		} //LayerStruct
	} //LayerStruct
} //App.Dialogs
