// The device's interface orientations, with the device's own numbers.
namespace Raltero
{
	public enum ADUIInterfaceOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeRight = 3,
		LandscapeLeft = 4
	}
}
