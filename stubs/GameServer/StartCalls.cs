// Stands in for the server side of the game's start: time, the account service's guest login, connect and login.
using System.Collections.Generic;

namespace GameServer
{
	public static class StartCalls
	{
		// The localization sheet of the content folder, as the game's TextDownloader reads its name:
		// the file localized.csv at version 1 (GameServer.csproj makes it).
		public const string LocalizationSheet = "text/localized.csv.1.dat";

		public static void Register()
		{
			Server.Plain("game/time", Time);
			Server.Account("live/guest_login", GuestLogin);
			Server.Account("live/check_guest", CheckGuest);
			Server.Game("game/connect", false, Connect);
			Server.Game("game/login", true, Login);
		}

		static object Time(Call call)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["time"] = Server.Now();
			return data;
		}

		// The device's guest account (made on its first call) and a token for it. Reply as the game's
		// GalnovoLiveResponse: status, info, status_no, token, game_user_id.
		static object GuestLogin(Call call)
		{
			string device = call.Str("device_id");
			if (string.IsNullOrEmpty(device))
				return AccountReply(null, 10, "device_id missing");
			Player p = Server.Players.ForDevice(device);
			if (p.AccessToken == null)
				p.AccessToken = Server.NewToken();
			return AccountReply(p, 0, "OK");
		}

		// The account that the stored token names.
		static object CheckGuest(Call call)
		{
			Player p = Server.Players.ByAccessToken(call.Str("access_token"));
			return p != null ? AccountReply(p, 0, "OK") : AccountReply(null, 100, "Unknown account");
		}

		static Dictionary<string, object> AccountReply(Player p, int status, string info)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["status"] = status == 0 ? "ok" : "error";
			reply["info"] = info;
			reply["status_no"] = status;
			reply["token"] = p != null ? p.AccessToken : null;
			reply["game_user_id"] = p != null ? p.GameUserId : null;
			return reply;
		}

		// Opens a session: the stored player key when it belongs to this device, else the device's
		// player (new on its first connect). The reply's e_token (in clear, top level) is the RC4 key
		// of call_data from here on; call_data is the login data with the new session token;
		// config_data comes when the body asks for game_configs: the content server's address and its
		// localization sheet.
		static object Connect(Call call)
		{
			string device = call.Str("device_token");
			if (string.IsNullOrEmpty(device))
				return call.Refuse(10, "device_token missing");
			Player p = Server.Players.ByKey(call.Str("player_key"));
			if (p == null || p.DeviceId != device)
				p = Server.Players.ForDevice(device);
			p.SessionToken = Server.NewToken();
			p.EToken = Server.NewToken();
			p.Language = (byte)call.Long("language");
			call.Player = p;
			call.Extra["e_token"] = p.EToken;
			if (call.Str("game_configs") == "1")
			{
				Dictionary<string, object> config = new Dictionary<string, object>();
				config["_id"] = 1;
				config["localization_file_name"] = LocalizationSheet;
				config["dlc_base_url"] = Server.ContentUrl;
				config["game_state_upload_delta"] = 300;
				config["logs_upload_delta"] = 3600;
				config["live_version"] = "1.0";
				call.Extra["config_data"] = config;
			}
			return LoginData(p);
		}

		// Logs the session's player in with the server time the game read; last_login in the reply
		// is the previous login (0 on the first).
		static object Login(Call call)
		{
			if (call.Long("time") <= 0)
				return call.Refuse(24, "Missing time");
			Dictionary<string, object> data = LoginData(call.Player);
			call.Player.LastLogin = Server.Now();
			return data;
		}

		// The game's LoginResponse.
		static Dictionary<string, object> LoginData(Player p)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["server_identifier"] = "local";
			data["last_login"] = p.LastLogin;
			data["account_type"] = 0;
			data["language"] = p.Language;
			data["player_key"] = p.PlayerKey;
			data["player_token"] = p.AccessToken;
			data["session_token"] = p.SessionToken;
			data["name"] = p.Name;
			data["level"] = p.Level;
			data["exp"] = p.Exp;
			data["social_id"] = "";
			data["social_type"] = 0;
			return data;
		}
	}
}
