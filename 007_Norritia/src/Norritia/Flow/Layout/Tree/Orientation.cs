/*
 * Side of the layout where a layered tree's root ends up; trees are computed with the root on top
 * and then rotated or mirrored.
 */
namespace Norritia.Flow.Layout.Tree
{
	public enum Orientation
	{
		North,
		East,
		South,
		West
	} //Orientation
} //Norritia.Flow.Layout.Tree
