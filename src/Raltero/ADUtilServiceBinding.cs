// The C# side of the device's utility plugin (badge, notifications, locale, time zone, review prompt, user data), over its native functions.
using System.Runtime.InteropServices;

namespace Raltero
{
	/// <summary>
	/// The device answers a notification registration and the review prompt later, with a message
	/// (UnitySendMessage) to the ADUtilServiceManager object.
	/// </summary>
	public static class ADUtilServiceBinding
	{
		/// <summary>
		/// "__Internal" binds these entry points to native code linked into the app binary itself,
		/// not to a separately loaded library; each public method below is a one-line wrapper over
		/// one of them.
		/// </summary>
		[DllImport("__Internal")] private static extern void _createMIOptimizer();
		[DllImport("__Internal")] private static extern int _getStatusBarOrientation();
		[DllImport("__Internal")] private static extern void _registerForRemoteNotifcations(string remoteUri, int types);
		[DllImport("__Internal")] private static extern void _unregisterForRemoteNotifcations();
		[DllImport("__Internal")] private static extern int _getEnabledRemoteNotificationTypes();
		[DllImport("__Internal")] private static extern int _getBadgeCount();
		[DllImport("__Internal")] private static extern void _setBadgeCount(int badgeCount);
		[DllImport("__Internal")] private static extern void _registerForLocalNotifications(string content, int afterSeconds);
		[DllImport("__Internal")] private static extern void _unregisterForLocalNotifications();
		[DllImport("__Internal")] private static extern int _getCurrentTimeZone();
		[DllImport("__Internal")] private static extern string _getCurrentLocale();
		[DllImport("__Internal")] private static extern string _getCurrentDeviceLocale();
		[DllImport("__Internal")] private static extern bool _needToShowReview();
		[DllImport("__Internal")] private static extern void _askForReview(string url, string title, string body, string btn1, string btn2, string btn3);
		[DllImport("__Internal")] private static extern void _zipLogFile();
		[DllImport("__Internal")] private static extern void _setUserData(string userId, int level, int friendCount);
		[DllImport("__Internal")] private static extern void _trackPurchase(string productId, string currency, double price);

		public static void CreateMIOptimizer()
		{
			_createMIOptimizer();
		}

		public static ADUIInterfaceOrientation getStatusBarOrientation()
		{
			// The cast does not check the native number: 1 to 4 map to the named orientations, and
			// any other value, such as 0, comes back as an ADUIInterfaceOrientation with no name.
			return (ADUIInterfaceOrientation)_getStatusBarOrientation();
		}

		public static void registerForRemoteNotifcations(string remoteUri, ADRemoteNotificationType types)
		{
			// The flag set crosses as its int value, e.g. Badge | Alert is 1 + 4 = 5, and None
			// sends 0.
			_registerForRemoteNotifcations(remoteUri, (int)types);
		}

		public static void unregisterForRemoteNotifcations()
		{
			_unregisterForRemoteNotifcations();
		}

		public static ADRemoteNotificationType getEnabledRemoteNotificationTypes()
		{
			// The native int is read back as flag bits, e.g. 6 is Sound | Alert and 0 is None, so
			// test members with a bitwise and rather than equality.
			return (ADRemoteNotificationType)_getEnabledRemoteNotificationTypes();
		}

		public static int getBadgeCount()
		{
			return _getBadgeCount();
		}

		public static void setBadgeCount(int badgeCount)
		{
			// The count is passed unchanged: nothing here checks its range, so zero or a negative
			// value reaches the native side as it is.
			_setBadgeCount(badgeCount);
		}

		public static void registerForLocalNotifications(string content, int afterSeconds)
		{
			_registerForLocalNotifications(content, afterSeconds);
		}

		public static void unregisterForLocalNotifications()
		{
			_unregisterForLocalNotifications();
		}

		// Seconds east of UTC.
		public static int getCurrentTimeZone()
		{
			// A zone one hour east of UTC gives 3600; zones west of UTC give negative values.
			return _getCurrentTimeZone();
		}

		public static string getCurrentLocale()
		{
			// This and getCurrentDeviceLocale are separate native queries; each returns the
			// plugin's string as it is, with no fallback for null or empty.
			return _getCurrentLocale();
		}

		public static string getCurrentDeviceLocale()
		{
			return _getCurrentDeviceLocale();
		}

		public static bool needToShowReview()
		{
			// This only asks the plugin whether to prompt; askForReview is the call that shows the
			// prompt, with the link, title, body and three button labels.
			return _needToShowReview();
		}

		public static void askForReview(string url, string title, string body, string btn1, string btn2, string btn3)
		{
			_askForReview(url, title, body, btn1, btn2, btn3);
		}

		public static void zipLogFile()
		{
			_zipLogFile();
		}

		public static void setUserData(string userId, int level, int friendCount)
		{
			_setUserData(userId, level, friendCount);
		}

		public static void trackPurchase(string productId, string currency, double price)
		{
			// price goes across as a double in the unit of the given currency; nothing is rounded
			// or converted on this side.
			_trackPurchase(productId, currency, price);
		}
	}
}
