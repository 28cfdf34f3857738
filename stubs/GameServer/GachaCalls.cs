// Stands in for the game server's gacha: the gacha list and the draws. The game checks and takes the price itself from the drawn gacha_type.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class GachaCalls
	{
		const int Social = 1, Premium = 2;

		// The unit pools of the draws: units of the game's unit_stats table (its default meta), the
		// evolving bots for premium currency, the first forms of each element for social points.
		static readonly uint[] s_premiumUnits = { 61, 79, 94 };
		static readonly uint[] s_socialUnits = { 13, 22, 25, 31, 51 };
		static readonly Random s_random = new Random();
		static readonly List<Dictionary<string, object>> s_gachas = new List<Dictionary<string, object>>();

		public static void Register()
		{
			long now = Server.Now();
			s_gachas.Add(Gacha(1, "Premium Gacha", Premium, 1, 5, 0, 0, null));
			s_gachas.Add(Gacha(2, "Multi Premium Gacha", Premium, 5, 25, 0, 0, null));
			s_gachas.Add(Gacha(3, "Social Gacha", Social, 1, 0, 200, 0, null));
			s_gachas.Add(Gacha(4, "Multi Social Gacha", Social, 5, 0, 1000, 0, null));
			s_gachas.Add(Gacha(5, "Big Multi Social Gacha", Social, 10, 0, 2000, 0, null));
			// A promotion for three days from the server's start, with a scout on top of the draw.
			Dictionary<string, object> extra = new Dictionary<string, object>();
			extra["0"] = new Dictionary<string, object> { { "i", 33 }, { "q", 1 } };
			s_gachas.Add(Gacha(6, "Promo Premium Gacha", Premium, 1, 3, 0, now + 3 * 86400, extra));

			Server.Game("game/gacha_data", true, GachaData);
			Server.Game("game/do_gacha", true, DoGacha);
		}

		static Dictionary<string, object> Gacha(int id, string name, int kind, int cards, int premiumCost, int socialCost, long end, Dictionary<string, object> extra)
		{
			Dictionary<string, object> g = new Dictionary<string, object>();
			g["_id"] = id;
			g["_nm"] = name;
			g["bin"] = "";
			g["e"] = true;
			g["gi"] = kind;
			g["ca"] = cards;
			g["dc"] = premiumCost;
			g["sp"] = socialCost;
			g["cr"] = 0;
			g["sr"] = 0;
			g["et"] = end;
			if (extra != null)
				g["eu"] = extra;
			return g;
		}

		// The game's GetGachaDataResponse: the gachas on offer now, by id.
		static object GachaData(Call call)
		{
			Dictionary<string, object> list = new Dictionary<string, object>();
			foreach (Dictionary<string, object> g in s_gachas)
				if (Open(g))
					list[g["_id"].ToString()] = g;
			Dictionary<string, object> configs = new Dictionary<string, object>();
			configs["premium_unit_ids"] = string.Join(";", s_premiumUnits);
			configs["social_unit_ids"] = string.Join(";", s_socialUnits);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["gacha_configs"] = new Dictionary<string, object> { { "elemental_rates", configs } };
			data["gacha_list"] = list;
			return data;
		}

		static bool Open(Dictionary<string, object> g)
		{
			long end = (long)g["et"];
			return (bool)g["e"] && (end == 0 || Server.Now() < end);
		}

		// Draws ca units from the gacha's pool: { units, gacha_type }. A repeated gacha_seq (a resent
		// request) gets the draw already made for it.
		static object DoGacha(Call call)
		{
			Dictionary<string, object> gacha = s_gachas.Find(delegate (Dictionary<string, object> g) { return g["_id"].ToString() == call.Str("gacha_type_id"); });
			if (gacha == null || !Open(gacha))
				return call.Refuse(40, "Gacha not available");
			Dictionary<string, object> last = Kept.Get<Dictionary<string, object>>(call.Player, "gacha_last");
			string seq = call.Str("gacha_seq") + "/" + call.Str("gacha_type_id");
			if (last.ContainsKey("seq") && (string)last["seq"] == seq)
				return last["reply"];
			uint[] pool = (int)gacha["gi"] == Premium ? s_premiumUnits : s_socialUnits;
			List<uint> units = new List<uint>();
			for (int i = 0; i < (int)gacha["ca"]; i++)
				units.Add(pool[s_random.Next(pool.Length)]);
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["units"] = units;
			reply["gacha_type"] = gacha;
			last["seq"] = seq;
			last["reply"] = reply;
			return reply;
		}
	}
}
