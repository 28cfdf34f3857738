// Stands in for the game server's inbox (broadcast messages to all, messages to one player, their read and claimed records, gifts between friends) and its daily login, whose reward of the day arrives as an inbox gift.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// Messages are the game's InboxObject: message_id, title, message, banner, link, expire_time
	/// (Unix seconds, 0 never), gift [{type, key, quantity}], read, claimed. The game gives the gifts
	/// when the player claims them and reports reads and claims with inbox_update.
	/// </summary>
	public static class InboxCalls
	{
		static readonly List<Dictionary<string, object>> s_broadcasts = new List<Dictionary<string, object>>();

		// The daily_login_thirty_day table, as the game's default meta holds it (MDailyLoginReward rows
		// by day): a week of Gold 1, SocialPoints 3, Energy 4, EvolutionMaterial 7, HeroPower 5,
		// Unit 6, Diamonds 2, repeated; for a unit or material the amount is its id.
		public static readonly Dictionary<string, object> DailyRewards = new Dictionary<string, object>();
		static readonly int[] s_dailyType = { 1, 3, 4, 7, 5, 6, 2 };
		static readonly int[] s_dailyAmount = { 1000, 50, 10, 1, 1, 22, 1 };
		static readonly string[] s_giftTypes = { "", "gold", "premium_currency", "social_currency", "energy", "hero_power", "unit", "evo_material" };

		public static void Register()
		{
			for (int day = 1; day <= 30; day++)
			{
				Dictionary<string, object> row = new Dictionary<string, object>();
				row["_id"] = day;
				row["reward_type"] = s_dailyType[(day - 1) % 7];
				row["reward_amount"] = s_dailyAmount[(day - 1) % 7];
				DailyRewards[day.ToString()] = row;
			}
			s_broadcasts.Add(Message(1, "Welcome!", "Thank you for playing. Here is a gift to start with.", 2, 0, Gift("premium_currency", 0, 5)));

			Server.Game("game/inbox", true, Inbox);
			Server.Game("game/inbox_update", true, InboxUpdate);
			Server.Game("game/inbox_send_gift", true, SendGift);
			Server.Game("game/daily_login", true, DailyLogin);
		}

		static Dictionary<string, object> Gift(string type, int key, int quantity)
		{
			Dictionary<string, object> g = new Dictionary<string, object>();
			g["type"] = type;
			g["key"] = key;
			g["quantity"] = quantity;
			return g;
		}

		static Dictionary<string, object> Message(int id, string title, string text, int link, long expire, Dictionary<string, object> gift)
		{
			Dictionary<string, object> m = new Dictionary<string, object>();
			m["message_id"] = id;
			m["title"] = title;
			m["message"] = text;
			m["banner"] = "";
			m["link"] = link;
			m["expire_time"] = expire;
			m["gift"] = gift != null ? new List<object> { gift } : new List<object>();
			m["read"] = false;
			m["claimed"] = false;
			return m;
		}

		static List<Dictionary<string, object>> PlayerInbox(Player p)
		{
			return Kept.Get<List<Dictionary<string, object>>>(p, "inbox");
		}

		// Puts a message in the player's inbox (ids count up per player).
		public static void Send(Player p, string title, string text, long expire, Dictionary<string, object> gift)
		{
			List<Dictionary<string, object>> inbox = PlayerInbox(p);
			int id = 1;
			foreach (Dictionary<string, object> m in inbox)
				id = Math.Max(id, (int)m["message_id"] + 1);
			inbox.Add(Message(id, title, text, 0, expire, gift));
		}

		static bool Live(Dictionary<string, object> m)
		{
			long expire = (long)m["expire_time"];
			return expire == 0 || Server.Now() < expire;
		}

		// The game's UpdateBroadcastInboxResponse and UpdatePlayerInboxResponse: unexpired messages,
		// with this player's read and claimed records; claimed player messages are done with.
		static object Inbox(Call call)
		{
			HashSet<int> read = Kept.Get<HashSet<int>>(call.Player, "broadcast_read");
			HashSet<int> claimed = Kept.Get<HashSet<int>>(call.Player, "broadcast_claimed");
			List<object> broadcasts = new List<object>();
			foreach (Dictionary<string, object> m in s_broadcasts)
			{
				if (!Live(m))
					continue;
				Dictionary<string, object> copy = new Dictionary<string, object>(m);
				copy["read"] = read.Contains((int)m["message_id"]);
				copy["claimed"] = claimed.Contains((int)m["message_id"]);
				broadcasts.Add(copy);
			}
			List<object> mine = new List<object>();
			foreach (Dictionary<string, object> m in PlayerInbox(call.Player))
				if (Live(m) && !(bool)m["claimed"])
					mine.Add(m);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["broadcast_inbox"] = broadcasts;
			data["player_inbox"] = mine;
			return data;
		}

		static List<int> Ids(Call call, string field)
		{
			List<int> ids = new List<int>();
			JsonArray array = call.Body[field] as JsonArray;
			int id;
			if (array != null)
				foreach (JsonNode n in array)
					if (n != null && int.TryParse(n.ToString(), out id))
						ids.Add(id);
			return ids;
		}

		// Records the messages the player viewed and claimed.
		static object InboxUpdate(Call call)
		{
			Kept.Get<HashSet<int>>(call.Player, "broadcast_read").UnionWith(Ids(call, "viewed_broadcast_message"));
			Kept.Get<HashSet<int>>(call.Player, "broadcast_claimed").UnionWith(Ids(call, "claimed_broadcast_message"));
			List<int> viewed = Ids(call, "viewed_player_message");
			List<int> claimed = Ids(call, "claimed_player_message");
			foreach (Dictionary<string, object> m in PlayerInbox(call.Player))
			{
				int id = (int)m["message_id"];
				if (viewed.Contains(id) || claimed.Contains(id))
					m["read"] = true;
				if (claimed.Contains(id))
					m["claimed"] = true;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["updated"] = viewed.Count + claimed.Count;
			return data;
		}

		// Sends a friend (friend_key) a gift: quantity (default 10) of gift_type (default social points).
		static object SendGift(Call call)
		{
			Player friend = Server.Players.ByKey(call.Str("friend_key"));
			if (friend == null || !Kept.Get<HashSet<string>>(call.Player, "friends").Contains(friend.PlayerKey))
				return call.Refuse(50, "Not a friend");
			string type = string.IsNullOrEmpty(call.Str("gift_type")) ? "social_currency" : call.Str("gift_type");
			if (type != "social_currency" && type != "gold")
				return call.Refuse(51, "Gift type not allowed");
			int quantity = call.Long("quantity") > 0 ? (int)call.Long("quantity") : 10;
			Send(friend, "A gift from " + (string.IsNullOrEmpty(call.Player.Name) ? call.Player.GameUserId : call.Player.Name), "", 0, Gift(type, 0, quantity));
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["sent"] = true;
			return data;
		}

		// Once per (UTC) day of server time: the next day of the thirty (counting on from the last
		// login, 30 wraps to 1), whose reward goes to the player's inbox. Reply: can_login, login_day.
		static object DailyLogin(Call call)
		{
			Dictionary<string, object> record = Kept.Get<Dictionary<string, object>>(call.Player, "daily_login");
			string today = DateTimeOffset.FromUnixTimeSeconds(Server.Now()).UtcDateTime.ToString("yyyy-MM-dd");
			int day = record.ContainsKey("day") ? (int)record["day"] : 0;
			Dictionary<string, object> data = new Dictionary<string, object>();
			if (record.ContainsKey("date") && (string)record["date"] == today)
			{
				data["can_login"] = false;
				data["login_day"] = day;
				return data;
			}
			day = day % 30 + 1;
			record["day"] = day;
			record["date"] = today;
			Dictionary<string, object> row = (Dictionary<string, object>)DailyRewards[day.ToString()];
			int type = (int)row["reward_type"];
			int amount = (int)row["reward_amount"];
			bool keyed = type >= 6;
			Send(call.Player, "Daily login reward: day " + day, "Your reward for logging in today.", 0, Gift(s_giftTypes[type], keyed ? amount : 0, keyed ? 1 : amount));
			data["can_login"] = true;
			data["login_day"] = day;
			return data;
		}
	}
}
