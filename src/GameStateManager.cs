using UnityEngine;
using System;
using System.IO;
using System.Text;
using UnityExtensions;
using EvbeDor;

/// <summary>
/// Holds the game state: the player, loaded through GamePlayerHandler (IGameState) and saved to
/// LocalPath.GameStatePath + "gameState" in the form GamePlayerHandler.GetPlayer reads (JSON of
/// ToDict, gzip, base64, Encrypt, UTF-8). It lives as a component, so a player marked IsDirty is
/// saved at the end of that frame. Load it after the meta data, which units read as they load.
/// </summary>
public class GameStateManager : MonoBehaviour
{
	private IGameState m_gameState = new GamePlayerHandler();
	private Player m_gamePlayer;
	private S3CredentialsResponse m_credentials;

	/// <summary>
	/// The player; null until LoadGameState.
	/// </summary>
	public Player GamePlayer
	{
		get { return m_gamePlayer; }
	}

	public static string GameStateFilePath
	{
		get { return LocalPath.GameStatePath + BH6Constants.GameStateFileName; }
	}

	/// <summary>
	/// Loads the saved player, or starts a new one when nothing is saved. A file that cannot be
	/// read is reported and a new player started; the next save replaces the file.
	/// </summary>
	public void LoadGameState()
	{
		try
		{
			m_gamePlayer = m_gameState.GetPlayer();
		}
		catch (Exception e)
		{
			D.Error("Game state unreadable, starting a new one: " + e.Message);
			m_gamePlayer = new GamePlayer();
		}
	}

	public void SaveGameState()
	{
		if (m_gamePlayer == null)
		{
			return;
		}
		string json = JsonFx.Json.JsonWriter.Serialize(m_gamePlayer.ToDict());
		string encoded = EvbeDorUtilities.EncodeBytesToBase64(Ionic.Zlib.GZipStream.CompressString(json)).Encrypt();
		Directory.CreateDirectory(LocalPath.GameStatePath);
		File.WriteAllBytes(GameStateFilePath, Encoding.UTF8.GetBytes(encoded));
		m_gamePlayer.IsDirty = false;
	}

	void LateUpdate()
	{
		if (m_gamePlayer != null && m_gamePlayer.IsDirty)
		{
			SaveGameState();
		}
	}

	/// <summary>
	/// Saves, then hands the saved file to AmazonS3Binding to upload under the player key, with
	/// S3 credentials from the game server (kept until they expire). Does nothing offline or
	/// before login.
	/// </summary>
	public void PostGameStateOnS3()
	{
		SaveGameState();
		string playerKey = EvbeDorUtilities.getPlayerKey();
		if (m_gamePlayer == null || string.IsNullOrEmpty(playerKey) || EvbeDorUtilities.IsNetworkNotAvailable())
		{
			return;
		}
		if (m_credentials != null && m_credentials.expire_time > EvbeDorUtilities.CurrentTimeStamp())
		{
			AmazonS3Binding.postGameStateOnS3(playerKey);
			return;
		}
		Service.Get<ServerService>().GetS3GameStateAuthenticationDetails(false, delegate(object[] param) {
			HttpResponse response = param[0] as HttpResponse;
			if (response == null || !response.IsSuccess())
			{
				D.Warn("No S3 credentials; the game state stays local.");
				return;
			}
			m_credentials = JsonFx.Json.JsonReader.Deserialize<S3CredentialsResponse>(response.GetDecodedResponse());
			if (m_credentials != null)
			{
				AmazonS3Binding.configureAmazonS3(m_credentials, GameStateFilePath);
				AmazonS3Binding.postGameStateOnS3(playerKey);
			}
		});
	}
}
