// A colour as its three 8-bit channels (0 to 255), as Utilities.GetRGB reads them from a hex code.
public struct RGB
{
	public int R;
	public int G;
	public int B;
}
