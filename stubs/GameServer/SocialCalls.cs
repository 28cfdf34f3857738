// Stands in for the game server's social calls: friends and friend requests between the players of this run, strangers, and search by id or social id.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// A player's "friends" are the keys they added; adding someone who has not added you back sends
	/// them a request ("friend_requests"); adding back accepts it. Deleting drops the friend (both
	/// ways) or refuses the request. Players are named by player key or by game user id.
	/// </summary>
	public static class SocialCalls
	{
		public static void Register()
		{
			Server.Game("game/friend_update", true, FriendUpdate);
			Server.Game("game/friend_requests", true, FriendRequests);
			Server.Game("game/strangers", true, Strangers);
			Server.Game("game/friend_search_key", true, SearchByKey);
			Server.Game("game/friend_search_social", true, SearchBySocialId);
		}

		static Player Find(string key)
		{
			Player p = Server.Players.ByKey(key);
			return p != null ? p : Server.Players.ByGameUserId(key);
		}

		static HashSet<string> Friends(Player p)
		{
			return Kept.Get<HashSet<string>>(p, "friends");
		}

		static HashSet<string> Requests(Player p)
		{
			return Kept.Get<HashSet<string>>(p, "friend_requests");
		}

		// The game's SocialPlayer. The level and the leader (the first unit of the current squad, as Unit.ToDict
		// wrote it) come from the game state that the player last posted; a player who never posted has none.
		public static Dictionary<string, object> SocialPlayer(Player p)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["player_key"] = p.PlayerKey;
			d["name"] = p.Name;
			d["level"] = p.Level;
			d["last_login"] = p.LastLogin;
			Dictionary<string, object> state = CloudSaveCalls.PostedState(p);
			if (state != null)
			{
				object[] squad = (object[])((object[])state["formations"])[Convert.ToInt32(state["curr_formation_id"])];
				object leader;
				if (((Dictionary<string, object>)state["units"]).TryGetValue(squad[0].ToString(), out leader))
					d["leader"] = leader;
				d["level"] = state["level"];
			}
			return d;
		}

		static List<object> SocialPlayers(IEnumerable<string> keys, int count)
		{
			List<object> list = new List<object>();
			foreach (string key in keys)
			{
				Player p = Find(key);
				if (p != null && list.Count < count)
					list.Add(SocialPlayer(p));
			}
			return list;
		}

		static List<string> Keys(Call call, string field)
		{
			List<string> keys = new List<string>();
			JsonArray array = call.Body[field] as JsonArray;
			if (array != null)
				foreach (JsonNode n in array)
					if (n != null)
						keys.Add(n.ToString());
			return keys;
		}

		static object FriendUpdate(Call call)
		{
			Player me = call.Player;
			foreach (string key in Keys(call, "add_friend_key"))
			{
				Player other = Find(key);
				if (other == null || other == me)
					continue;
				Friends(me).Add(other.PlayerKey);
				Requests(me).Remove(other.PlayerKey);
				if (!Friends(other).Contains(me.PlayerKey))
					Requests(other).Add(me.PlayerKey);
			}
			foreach (string key in Keys(call, "del_friend_key"))
			{
				Player other = Find(key);
				if (other == null)
					continue;
				Friends(me).Remove(other.PlayerKey);
				Requests(me).Remove(other.PlayerKey);
				Friends(other).Remove(me.PlayerKey);
				Requests(other).Remove(me.PlayerKey);
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["friends"] = SocialPlayers(Friends(me), int.MaxValue);
			data["friend_requests"] = SocialPlayers(Requests(me), int.MaxValue);
			return data;
		}

		static object FriendRequests(Call call)
		{
			long count = call.Long("friend_request_number");
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["friend_requests"] = SocialPlayers(Requests(call.Player), count > 0 ? (int)count : int.MaxValue);
			return data;
		}

		// Up to 10 other players who are neither friends nor asking, latest login first.
		static object Strangers(Call call)
		{
			List<Player> others = new List<Player>();
			foreach (Player p in Server.Players.All)
				if (p != call.Player && !Friends(call.Player).Contains(p.PlayerKey) && !Requests(call.Player).Contains(p.PlayerKey))
					others.Add(p);
			others.Sort(delegate (Player a, Player b) { return b.LastLogin.CompareTo(a.LastLogin); });
			List<object> list = new List<object>();
			for (int i = 0; i < others.Count && i < 10; i++)
				list.Add(SocialPlayer(others[i]));
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["strangers"] = list;
			return data;
		}

		// The player that friend_key names (game user id or player key), as a SocialPlayer.
		static object SearchByKey(Call call)
		{
			Player p = Find(call.Str("friend_key"));
			if (p == null || p == call.Player)
				return call.Refuse(50, "Player not found");
			return SocialPlayer(p);
		}

		// The player whose mapped social account (Data "social_id") is social_id.
		static object SearchBySocialId(Call call)
		{
			string id = call.Str("social_id");
			foreach (Player p in Server.Players.All)
			{
				object social;
				if (!string.IsNullOrEmpty(id) && p != call.Player && p.Data.TryGetValue("social_id", out social) && id == social as string)
					return SocialPlayer(p);
			}
			return call.Refuse(50, "Player not found");
		}
	}
}
