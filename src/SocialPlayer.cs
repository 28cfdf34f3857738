using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// Another player as the server describes one: a friend, a friend request, a search result or an
/// ally. The fields carry the server's keys ("player_key", "name", "level", "last_login" in Unix
/// seconds, "leader" the player's leader unit as Unit.ToDict writes it), so JsonReader fills them by
/// name. lastUsedTime is this device's own note of when the player last lent the leader as an ally
/// (DateTime ticks, saved as "last_used").
/// </summary>
public class SocialPlayer
{
	public string player_key;
	public string name;
	public int level;
	public long last_login;
	public Unit leader;
	public long lastUsedTime;

	public SocialPlayer()
	{
	}

	public SocialPlayer(Dictionary<string, object> dictionary)
	{
		DictionaryExtended info = new DictionaryExtended(dictionary);
		player_key = info.Get<string>("player_key");
		name = info.Get<string>("name");
		level = info.Get<int>("level");
		last_login = info.Get<long>("last_login");
		lastUsedTime = info.Get<long>("last_used");
		Dictionary<string, object> leaderDictionary = info.Get<Dictionary<string, object>>("leader");
		if (leaderDictionary != null)
		{
			leader = new Unit(leaderDictionary);
		}
	}

	public string playerKey
	{
		get { return player_key; }
	}

	public int playerLevel
	{
		get { return level; }
	}

	public long lastLoginTime
	{
		get { return last_login; }
	}

	public Unit leaderCard
	{
		get { return leader; }
	}

	/// <summary>
	/// The player's name, or the player key for a player without one.
	/// </summary>
	public string getDisplayName()
	{
		return string.IsNullOrEmpty(name) ? player_key : name;
	}

	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("player_key", player_key);
		result.Add("name", name);
		result.Add("level", level);
		result.Add("last_login", last_login);
		result.Add("last_used", lastUsedTime);
		if (leader != null)
		{
			result.Add("leader", leader.ToDict());
		}
		return result;
	}
}
