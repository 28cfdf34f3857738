using System.Collections.Generic;

/// <summary>
/// The player's Facebook friends who play the game, by Facebook id. Filled only while someone is
/// signed in to Facebook, so it stays empty here: nobody signs in.
/// </summary>
public static class FacebookHelper
{
	public static Dictionary<string, FacebookFriend> fbFriends = new Dictionary<string, FacebookFriend>();
}
