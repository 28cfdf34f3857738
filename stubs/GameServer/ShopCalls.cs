// Stands in for the game server's shop: the bundles on sale, the shop's prices, the arena energy refill, and the account service's receipt check (which always refuses: nothing is paid here).
using System.Collections.Generic;

namespace GameServer
{
	public static class ShopCalls
	{
		const int Normal = 0, Event = 1, EventTriggered = 2;
		const int ArenaEnergyMax = 5;

		static readonly List<Dictionary<string, object>> s_bundles = new List<Dictionary<string, object>>();

		public static void Register()
		{
			long now = Server.Now();
			Dictionary<string, object> b;
			b = Bundle(1, Normal, "NORMAL_BUNDLE_NAME_0001", 3, 0);
			b["item_coins"] = 50000; b["item_hero_power"] = 3; b["item_energy"] = 50; b["item_social_currency"] = 500;
			b = Bundle(2, Normal, "NORMAL_BUNDLE_NAME_0002", 10, 0);
			b["item_coins"] = 200000; b["item_hero_power"] = 10; b["item_energy"] = 200; b["item_social_currency"] = 2000;
			// On sale for a week from the server's start, at a lower price for the first three days;
			// one per player.
			b = Bundle(101, Event, "EVENT_BUNDLE_NAME_0101", 20, 1);
			b["end_time"] = now + 7 * 86400;
			b["promo_price"] = 15; b["promo_start_time"] = now; b["promo_end_time"] = now + 3 * 86400;
			b["item_coins"] = 100000; b["item_inventory_space"] = 10; b["item_units"] = new uint[] { 25 };
			b["unit_assets"] = new uint[] { 25 };
			// Offered for a day once the player reaches level 5; one per player.
			b = Bundle(102, EventTriggered, "EVENT_BUNDLE_NAME_0102", 5, 1);
			b["end_time"] = now + 30 * 86400;
			b["trigger_level"] = 5; b["trigger_duration"] = 86400;
			b["item_hero_power"] = 5; b["item_energy"] = 20;

			Server.Game("game/bundles", true, Bundles);
			Server.Game("game/shop", true, Shop);
			Server.Game("game/refill_energy", true, RefillArenaEnergy);
			Server.Account("live/verify_receipt", VerifyReceipt);
		}

		static Dictionary<string, object> Bundle(int id, int type, string name, int price, int limit)
		{
			Dictionary<string, object> b = new Dictionary<string, object>();
			b["_id"] = id;
			b["bundle_id"] = id;
			b["type"] = type;
			b["_name"] = name;
			b["_description"] = name.Replace("_NAME_", "_DESC_");
			b["price"] = price;
			b["purchase_limit"] = limit;
			s_bundles.Add(b);
			return b;
		}

		// The game's UpdatePermanentBundleResponse and UpdateEventBundleResponse in one: the bundles
		// on sale now. Limits, promotions and triggers are the game's to apply.
		static object Bundles(Call call)
		{
			List<object> permanent = new List<object>();
			List<object> events = new List<object>();
			foreach (Dictionary<string, object> b in s_bundles)
			{
				object end;
				if (b.TryGetValue("end_time", out end) && Server.Now() >= (long)end)
					continue;
				((int)b["type"] == Normal ? permanent : events).Add(b);
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["permanent_bundle"] = permanent;
			data["event_bundle"] = events;
			return data;
		}

		// The prices of the shop's main list, in premium currency (as ShopService charges them).
		static object Shop(Call call)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["energy_refill_cost"] = 1;
			data["inventory_capacity_cost"] = 1;
			data["inventory_capacity_step"] = 5;
			data["friend_capacity_cost"] = 1;
			data["friend_capacity_step"] = 5;
			data["bundles"] = Bundles(call);
			return data;
		}

		// Fills the player's arena (battle) energy, kept here.
		static object RefillArenaEnergy(Call call)
		{
			call.Player.Data["arena_energy"] = ArenaEnergyMax;
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["battle_energy"] = ArenaEnergyMax;
			data["max_battle_energy"] = ArenaEnergyMax;
			return data;
		}

		// No store takes payments here, so no receipt is ever good. Reply as GalnovoLiveResponse.
		static object VerifyReceipt(Call call)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["status"] = "error";
			reply["info"] = "Receipt refused: no payment is taken here";
			reply["status_no"] = 21;
			reply["token"] = null;
			reply["game_user_id"] = null;
			return reply;
		}
	}
}
