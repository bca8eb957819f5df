/*
 * The two screen orientations the game tells apart: portrait and landscape.
 */
namespace Loto
{
	public enum Orientation
	{
		Portrait,
		Landscape,
	}
}
