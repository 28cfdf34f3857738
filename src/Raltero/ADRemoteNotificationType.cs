// The kinds of remote notification a game may ask the device for, as the device's flags.
namespace Raltero
{
	[System.Flags]
	public enum ADRemoteNotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}
}
