using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// A test of the game: a fresh data folder, the game server stand-in (GAME_SERVER_URL, or one started
// in this process), and the start scene's GameLoader run until the player is logged in.
public abstract class GameTest : EngineTest
{
	static readonly object s_lock = new object();
	static string s_serverUrl;

	protected GameTest()
	{
		lock (s_lock)
		{
			if (s_serverUrl == null)
			{
				s_serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				if (string.IsNullOrEmpty(s_serverUrl))
				{
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					GameServer.Server.Start(port);
					s_serverUrl = "http://127.0.0.1:" + port + "/";
					Environment.SetEnvironmentVariable("GAME_SERVER_URL", s_serverUrl);
				}
			}
		}
		EngineLoop.realTime = true;
		EvbeDor.GameStatus.LoadingScene = false;
	}

	protected GameLoader Loader { get; private set; }

	protected GamePlayer Player
	{
		get { return (GamePlayer)Loader.GameStateManager.GamePlayer; }
	}

	// Runs the start until the player is logged in and the main screen is asked for. Scene content
	// is not written, so SceneService goes no further.
	protected void StartGame()
	{
		bool connected = false;
		Action onConnected = delegate { connected = true; };
		BasicGameLoader.OnConnectSuccess += onConnected;
		try
		{
			Loader = new GameObject("GameLoader").AddComponent<GameLoader>();
			Assert(EngineLoop.StepUntil(delegate { return connected && EvbeDor.GameStatus.LoadingScene; }, Frame, 900), "the start logged in and asked for the main screen");
		}
		finally
		{
			BasicGameLoader.OnConnectSuccess -= onConnected;
		}
	}

	// Another device: the engine starts again on a fresh data folder beside the first, where the game
	// logs in as that device's player.
	protected void StartOnAnotherDevice()
	{
		EngineLoop.Quit();
		EngineLoop.Reset();
		UseDataFolder(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(DataPath), "device2"));
		EngineLoop.realTime = true;
		EvbeDor.GameStatus.LoadingScene = false;
		StartGame();
	}

	static void Assert(bool condition, string what)
	{
		if (!condition)
			throw new Xunit.Sdk.XunitException("expected: " + what + "\n" + string.Join("\n", Debug.history.ToArray()));
	}
}
