/*
 * Wraps functions imported from "__Internal" to read, write and delete string secrets addressed by
 * a service and key pair, passing values through Encrypt before storing and through Decrypt after
 * reading. The player key, player tokens and session tokens all share the "tokens" service.
 * Session tokens get an "s_" prefix on their key, so they never overwrite a player token stored
 * under the same key.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityExtensions;

public sealed class UtilityBinding
{
	[DllImport("__Internal")]
	private static extern string _getUUID();

	[DllImport("__Internal")]
	private static extern string _getBundleVersion();

	[DllImport("__Internal")]
	private static extern void _storePlayerSecret(string service, string key, string token);

	[DllImport("__Internal")]
	private static extern string _getPlayerSecret(string service, string key);

	[DllImport("__Internal")]
	private static extern void _deletePlayerSecret(string service, string key);

	public static string getBundleVersion()
	{
		return _getBundleVersion();
	}

	public static string getUUID()
	{
		return _getUUID();
	}

	public static void storeInKeychain(string service, string key, string secret)
	{
		// A null or empty secret stores nothing and leaves any existing entry in place.
		if (!string.IsNullOrEmpty(secret))
		{
			secret = secret.Encrypt();
			_storePlayerSecret(service, key, secret);
		}
	}

	public static string getFromKeychain(string service, string key)
	{
		string text = string.Empty;
		text = _getPlayerSecret(service, key);
		// A null or empty native result returns string.Empty without calling Decrypt, so a missing
		// entry and an empty one look the same to callers.
		return (!string.IsNullOrEmpty(text)) ? text.Decrypt() : string.Empty;
	}

	public static void deleteFromKeychain(string service, string key)
	{
		_deletePlayerSecret(service, key);
	}

	public static void storePlayerKey(string playerKey)
	{
		storeInKeychain("tokens", "KEY", playerKey);
	}

	public static string getPlayerKey()
	{
		return getFromKeychain("tokens", "KEY");
	}

	public static void deletePlayerKey()
	{
		deleteFromKeychain("tokens", "KEY");
	}

	public static void storePlayerToken(string key, string token)
	{
		storeInKeychain("tokens", key, token);
	}

	public static string getPlayerToken(string key)
	{
		return getFromKeychain("tokens", key);
	}

	public static void storeSessionToken(string key, string token)
	{
		// For example, key "abc" is stored as "s_abc", which is kept apart from a player token
		// stored under "abc".
		key = "s_" + key;
		storeInKeychain("tokens", key, token);
	}

	public static string getSessionToken(string key)
	{
		key = "s_" + key;
		return getFromKeychain("tokens", key);
	}
}
