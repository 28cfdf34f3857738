// Stands in for the server side of the cloud save: the S3 credentials with which the game uploads its state, and
// the state each player last uploaded, read from the storage stand-in's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvbeDor;
using UnityExtensions;

namespace GameServer
{
	public static class CloudSaveCalls
	{
		const long Lifetime = 3600;
		const string Bucket = "game-state";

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
				credentials["bucket_name"] = Bucket;
				credentials["save_path"] = "players/" + call.Player.PlayerKey;
				credentials["expire_time"] = Server.Now() + Lifetime;
				call.Player.Data["s3_game_state"] = credentials;
			}
			return credentials;
		}

		// The game state that the player last posted (kept by the storage stand-in under its key), read as the
		// game's GamePlayerHandler reads its state file; null for a player who never posted.
		public static Dictionary<string, object> PostedState(Player p)
		{
			string file = Path.Combine(StoragePath(), Bucket, p.PlayerKey);
			if (!File.Exists(file))
				return null;
			string encoded = Encoding.UTF8.GetString(File.ReadAllBytes(file));
			string json = Ionic.Zlib.GZipStream.UncompressString(EvbeDorUtilities.DecodeBase64String(encoded.Decrypt()));
			return JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json);
		}

		// The storage stand-in's folder: GAME_STORAGE_PATH, by default "storage" beside the data folder (GAME_DATA_PATH, default ./data).
		static string StoragePath()
		{
			string path = Environment.GetEnvironmentVariable("GAME_STORAGE_PATH");
			if (!string.IsNullOrEmpty(path))
				return path;
			string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(string.IsNullOrEmpty(data) ? "data" : data).TrimEnd('/')), "storage");
		}
	}
}
