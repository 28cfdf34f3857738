// Stands in for the game server's event battles: each player's event run (started, continued, wave reached, ended), kept per player.
using System.Collections.Generic;

namespace GameServer
{
	public static class EventCalls
	{
		public static void Register()
		{
			Server.Game("game/event_main", true, EventMain);
			Server.Game("game/event_start", true, EventStart);
			Server.Game("game/event_continue", true, EventContinue);
			Server.Game("game/event_progress", true, EventProgress);
			Server.Game("game/event_end", true, EventEnd);
		}

		static Dictionary<string, object> Run(Player p)
		{
			return Kept.Get<Dictionary<string, object>>(p, "event");
		}

		// The player's current or last event run ({} before the first).
		static object EventMain(Call call)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["event"] = Run(call.Player);
			return data;
		}

		static object EventStart(Call call)
		{
			Dictionary<string, object> run = Run(call.Player);
			run.Clear();
			run["event_mission_id"] = call.Long("event_mission_id");
			run["event_type"] = call.Long("event_type");
			run["current_wave"] = 0L;
			run["continues"] = 0L;
			run["started"] = Server.Now();
			run["status"] = "started";
			return run;
		}

		static object EventContinue(Call call)
		{
			Dictionary<string, object> run = Run(call.Player);
			if ((string)Value(run, "status") != "started")
				return call.Refuse(60, "No event running");
			run["continues"] = (long)run["continues"] + 1;
			return run;
		}

		// The wave the player has reached; progress in an event not running starts its run.
		static object EventProgress(Call call)
		{
			Dictionary<string, object> run = Run(call.Player);
			if ((string)Value(run, "status") != "started" || run["event_mission_id"].ToString() != call.Long("event_mission_id").ToString())
				EventStart(call);
			run["current_wave"] = call.Long("current_wave");
			return run;
		}

		static object EventEnd(Call call)
		{
			Dictionary<string, object> run = Run(call.Player);
			if ((string)Value(run, "status") != "started")
				return call.Refuse(60, "No event running");
			run["status"] = "ended";
			run["ended"] = Server.Now();
			return run;
		}

		static object Value(Dictionary<string, object> d, string key)
		{
			object v;
			return d.TryGetValue(key, out v) ? v : null;
		}
	}
}
