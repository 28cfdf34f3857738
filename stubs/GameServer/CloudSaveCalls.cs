// Stands in for the server side of the cloud save: the S3 credentials with which the game uploads its state.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class CloudSaveCalls
	{
		const long Lifetime = 3600;

		public static void Register()
		{
			Server.Game("game/s3_game_state_auth", true, GameStateAuth);
		}

		// The game's S3CredentialsResponse: temporary credentials for the player's folder of the bucket,
		// the same until they expire or force_refresh=1 asks for new ones.
		static object GameStateAuth(Call call)
		{
			object kept;
			Dictionary<string, object> credentials = call.Player.Data.TryGetValue("s3_game_state", out kept) ? (Dictionary<string, object>)kept : null;
			if (credentials == null || call.Long("force_refresh") == 1 || (long)credentials["expire_time"] <= Server.Now())
			{
				credentials = new Dictionary<string, object>();
				credentials["access_key"] = "ASIA" + Server.NewToken().Substring(0, 16).ToUpperInvariant();
				credentials["secret_key"] = Server.NewToken() + Server.NewToken().Substring(0, 8);
				credentials["session_token"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Server.NewToken();
				credentials["region"] = "us-east-1";
				credentials["bucket_name"] = "game-state";
				credentials["save_path"] = "players/" + call.Player.PlayerKey;
				credentials["expire_time"] = Server.Now() + Lifetime;
				call.Player.Data["s3_game_state"] = credentials;
			}
			return credentials;
		}
	}
}
