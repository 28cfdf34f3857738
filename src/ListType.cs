// The direction a list of the game runs: Horizontal lists scroll along x, Vertical ones along y.
public enum ListType
{
	Horizontal,
	Vertical
}
