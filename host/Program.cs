// Does the engine's part at start: loads the start scene (one GameObject carrying GameLoader),
// steps frames in real time and prints the log, until the game has logged in and asked SceneService
// for its main screen. Scenes and prefabs are engine content that is not written, so the run ends
// there: SceneService's fade and the scenes it loads would come from that content.
using System;
using UnityEngine;
using EvbeDor;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
		EngineLoop.realTime = true;
		Debug.Log("data folder: " + Application.persistentDataPath + ", game server: " + EvbeDorDomain.GameServerBaseUrl);

		bool connected = false;
		BasicGameLoader.OnConnectSuccess += delegate { connected = true; };
		new GameObject("GameLoader").AddComponent<GameLoader>();

		const float frame = 1f / 30f;
		bool reached = EngineLoop.StepUntil(delegate { return connected && GameStatus.LoadingScene; }, frame, (int)(seconds / frame));
		EngineLoop.Step(10, frame);
		EngineLoop.Quit();
		if (!reached)
		{
			Console.WriteLine("start: did not log in and ask for the main screen in " + seconds + " s");
			return 1;
		}
		Player player = GameLoader.Instance.GameStateManager.GamePlayer;
		Console.WriteLine("start: logged in as game user " + player.game_user_id + ", level " + player.level + "; the main screen is requested through SceneService");
		return 0;
	}
}
