/*
 * Selects how each tree is drawn: in horizontal layers, or in rings around its root.
 */
namespace Norritia.Flow.Layout.Tree
{
	public enum DrawingStyle
	{
		Layered,
		Radial
	} //DrawingStyle
} //Norritia.Flow.Layout.Tree
