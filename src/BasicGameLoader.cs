using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using JsonFx.Json;

/// <summary>
/// Connects the game to its servers, in four calls: the server time; the account server's guest
/// login for this device (its token is kept in the keychain, its game user id goes to the player);
/// Connect, which opens a session on the game server (the reply's e_token becomes the key of every
/// call_data, and the player key and session token are kept in the keychain); then Login with the
/// server time. OnConnectSuccess is raised when all four succeed, OnConnectFail at the first that
/// fails. InitializeGame while a connection runs does nothing.
/// </summary>
public class BasicGameLoader : MonoBehaviour
{
	public static event Action OnConnectSuccess;
	public static event Action OnConnectFail;

	protected bool m_connecting;
	protected bool m_connected;
	/// <summary>
	/// The game configuration that Connect returned; null before.
	/// </summary>
	protected ConfigData m_config;

	public void InitializeGame()
	{
		if (m_connecting)
		{
			return;
		}
		m_connecting = true;
		m_connected = false;
		this.StartTask(Connecting());
	}

	private IEnumerator Connecting()
	{
		// Game server replies are checked against this salt.
		if (HttpTask.security_salt == null)
		{
			HttpTask.security_salt = BH6Constants.SECURITY_SALT;
		}
		ServerService server = Service.Get<ServerService>();

		HttpTask time = server.GetTime(0);
		if (time != null)
		{
			yield return time.UntilDone;
		}
		Dictionary<string, object> timeData = Succeeded(time) ? Read<Dictionary<string, object>>(time.Response.ResponseData) : null;
		if (timeData == null || !timeData.ContainsKey("time"))
		{
			Finish(false, "no server time");
			yield break;
		}
		long serverTime = Convert.ToInt64(timeData["time"]);
		double timeDifference = serverTime - EvbeDorUtilities.GetCurrentTime();

		HttpTask guest = server.LoginToGalnovoLiveAsGuest(0);
		if (guest != null)
		{
			yield return guest.UntilDone;
		}
		GalnovoLiveResponse account = Succeeded(guest) ? Read<GalnovoLiveResponse>(guest.Response.ResponseData) : null;
		if (account == null || account.status_no != 0 || string.IsNullOrEmpty(account.token))
		{
			Finish(false, "guest login refused");
			yield break;
		}
		UtilityBinding.storePlayerToken("galnovoAccessToken", account.token);

		HttpTask connect = server.Connect(0);
		if (connect != null)
		{
			yield return connect.UntilDone;
		}
		Dictionary<string, object> reply = Succeeded(connect) ? Read<Dictionary<string, object>>(connect.Response.ResponseData) : null;
		if (reply == null || !reply.ContainsKey("e_token"))
		{
			Finish(false, "connect refused");
			yield break;
		}
		HttpTask.e_token = Convert.ToString(reply["e_token"]);
		LoginResponse session = Decode(connect);
		if (session == null || string.IsNullOrEmpty(session.player_key))
		{
			Finish(false, "no session");
			yield break;
		}
		UtilityBinding.storePlayerKey(session.player_key);
		UtilityBinding.storeSessionToken(session.player_key, session.session_token);
		m_config = connect.Response.GetConfigData();

		HttpTask login = server.Login(0, serverTime);
		if (login != null)
		{
			yield return login.UntilDone;
		}
		if (Decode(login) == null)
		{
			Finish(false, "login refused");
			yield break;
		}
		PlayerStatus.SessionInvalid = false;

		// The player loaded from the game state, if any, learns its id and the clock difference, and
		// fetches the friend requests that the server holds.
		GamePlayer player = GameLoader.Instance != null ? GameUtility.GetGamePlayer() : null;
		if (player != null)
		{
			player.game_user_id = account.game_user_id;
			player.server_time_difference = timeDifference;
			player.IsDirty = true;
			player.LoadFriendRequests();
		}
		Finish(true, account.game_user_id);
	}

	private static bool Succeeded(HttpTask task)
	{
		return task != null && task.Response != null && task.Response.IsSuccess();
	}

	private static T Read<T>(string json) where T : class
	{
		try
		{
			return JsonReader.Deserialize<T>(json);
		}
		catch (Exception)
		{
			return null;
		}
	}

	// The login data in a game server reply's call_data; null for a failed call.
	private static LoginResponse Decode(HttpTask task)
	{
		if (!Succeeded(task))
		{
			return null;
		}
		try
		{
			return JsonReader.Deserialize<LoginResponse>(task.Response.GetDecodedResponse());
		}
		catch (Exception)
		{
			return null;
		}
	}

	private void Finish(bool success, string detail)
	{
		m_connecting = false;
		m_connected = success;
		D.Log("Connect " + (success ? "succeeded: " : "failed: ") + detail);
		Action handler = success ? OnConnectSuccess : OnConnectFail;
		if (handler != null)
		{
			handler();
		}
	}
}
