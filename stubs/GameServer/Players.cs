// Stands in for the game server's player store: the players of this run, in memory.
using System;
using System.Collections.Generic;

namespace GameServer
{
	// A device's account on both servers.
	public sealed class Player
	{
		public string DeviceId;
		public string GameUserId;       // the 9-digit id players see and search for
		public string AccessToken;      // the account service's token
		public string PlayerKey;        // the game server's key of the player
		public string SessionToken;     // the current session, renewed by each connect
		public string EToken;           // RC4 key of call_data in the current session
		public string Name = "";
		public byte Language;
		public int Level = 1;
		public long Exp;
		public long LastLogin;          // Unix seconds of the latest login, 0 before the first
		public long Created;
		// Whatever later calls keep per player (friends, inbox, gacha...), by name.
		public Dictionary<string, object> Data = new Dictionary<string, object>();
	}

	public sealed class Players
	{
		readonly List<Player> m_all = new List<Player>();
		readonly Random m_random = new Random();

		public IEnumerable<Player> All
		{
			get { return m_all; }
		}

		public Player ByKey(string playerKey)
		{
			return Find(delegate (Player p) { return p.PlayerKey == playerKey; }, playerKey);
		}

		public Player ByDevice(string deviceId)
		{
			return Find(delegate (Player p) { return p.DeviceId == deviceId; }, deviceId);
		}

		public Player ByAccessToken(string token)
		{
			return Find(delegate (Player p) { return p.AccessToken == token; }, token);
		}

		public Player ByGameUserId(string gameUserId)
		{
			return Find(delegate (Player p) { return p.GameUserId == gameUserId; }, gameUserId);
		}

		// The device's player, made on its first call.
		public Player ForDevice(string deviceId)
		{
			Player p = ByDevice(deviceId);
			if (p == null)
			{
				p = new Player();
				p.DeviceId = deviceId;
				do
					p.GameUserId = m_random.Next(100000000, 1000000000).ToString();
				while (ByGameUserId(p.GameUserId) != null);
				p.PlayerKey = Server.NewToken();
				p.Created = Server.Now();
				m_all.Add(p);
			}
			return p;
		}

		Player Find(Predicate<Player> match, string value)
		{
			return string.IsNullOrEmpty(value) ? null : m_all.Find(match);
		}
	}
}
