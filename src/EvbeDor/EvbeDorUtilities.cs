// The framework's helpers: local files, base64, Unix time, request bodies and checksums, device and screen facts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace EvbeDor
{
    public static class EvbeDorUtilities
    {
        // The screen the UI was laid out for (portrait, in UI units).
        public const int designedHeight = 960;
        const int designedWidth = 640;

        static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region Files
        // path may end in "/" or not.
        public static void saveDataToFile(string path, string fileName, string data)
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, fileName), data);
        }

        // null when the file does not exist.
        public static string getDataFromFile(string path, string fileName)
        {
            string filePath = Path.Combine(path, fileName);
            return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
        }

        public static bool CheckForExists(string path, string fileName)
        {
            return File.Exists(Path.Combine(path, fileName));
        }

        public static string EncodeBytesToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        // An empty array for null or empty text.
        public static byte[] DecodeBase64String(string text)
        {
            return string.IsNullOrEmpty(text) ? new byte[0] : Convert.FromBase64String(text.Trim());
        }
        #endregion

        #region Time
        // Seconds since 1970-01-01 UTC.
        public static long CurrentTimeStamp()
        {
            return (long)GetCurrentTime();
        }

        // Seconds since 1970-01-01 UTC, with the fraction.
        public static double GetCurrentTime()
        {
            return (DateTime.UtcNow - s_epoch).TotalSeconds;
        }

        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return s_epoch.AddSeconds(timestamp);
        }
        #endregion

        #region Requests
        /// <summary>
        /// The JSON body of a game server call: the device fields of GB_DEFAULT (device_type,
        /// language, device_token, client_time, publisher_id; player_key and session_token when
        /// withPlayer and a player key is stored; game_configs "1" when config), then api_params,
        /// then, when metaHash, "meta_hash": table name to local version key.
        /// </summary>
        public static string GetPostData(Dictionary<string, object> api_params = null, bool withPlayer = true, bool config = false, bool metaHash = false)
        {
            GB_DEFAULT defaults = new GB_DEFAULT();
            defaults.language = (byte)PlayerPrefs.GetInt("Language", 0);
            string playerKey = withPlayer ? getPlayerKey() : null;
            if (!string.IsNullOrEmpty(playerKey))
            {
                defaults.player_key = playerKey;
            }
            Dictionary<string, object> post = defaults.toDictionary(config);
            if (api_params != null)
            {
                foreach (KeyValuePair<string, object> param in api_params)
                {
                    post[param.Key] = param.Value;
                }
            }
            if (metaHash)
            {
                // The tables the game has loaded (UpdateData keeps them and the disk in step);
                // without a loader, the ones on disk.
                MetaManager local = (GameLoader.Instance != null) ? GameLoader.Instance.MetaDataManager : null;
                if (local == null)
                {
                    local = new GameMetaManager();
                    local.LoadFromDisk();
                }
                post["meta_hash"] = local.GetLocalMetaHash();
            }
            return JsonFx.Json.JsonWriter.Serialize(post);
        }

        // Hex MD5 of the data followed by the UTF-8 bytes of the salt.
        public static string calculateServerChecksum(byte[] data, string salt)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            byte[] all = new byte[data.Length + saltBytes.Length];
            Buffer.BlockCopy(data, 0, all, 0, data.Length);
            Buffer.BlockCopy(saltBytes, 0, all, data.Length, saltBytes.Length);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(all);
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// The fields of every account server call: app_key, device_id, device_model, os_type,
        /// os_version, and access_token when one is stored.
        /// </summary>
        public static Dictionary<string, string> GetDeviceAndTokenParams()
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("app_key", EvbeDorDomain.ClientAppKey);
            param.Add("device_id", SystemInfo.deviceUniqueIdentifier);
            param.Add("device_model", SystemInfo.deviceModel);
            param.Add("os_type", Platform);
            param.Add("os_version", SystemInfo.operatingSystem);
            Dictionary<string, object> access = GetGalnovoAccessInfo();
            if (access.Count != 0)
            {
                param.Add("access_token", access["galnovoAccessToken"].ToString());
            }
            return param;
        }

        // "k1=v1&k2=v2" with keys and values URL-escaped.
        public static string EscapeQueryStringFromDictionary(Dictionary<string, string> param)
        {
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in param)
            {
                if (query.Length > 0)
                {
                    query.Append('&');
                }
                query.Append(URLEncodedString(pair.Key)).Append('=').Append(URLEncodedString(pair.Value));
            }
            return query.ToString();
        }

        public static string URLEncodedString(string text)
        {
            return Uri.EscapeDataString(text != null ? text : string.Empty);
        }
        #endregion

        #region Device and account
        /// <summary>
        /// The account server's access token, stored in the keychain under "galnovoAccessToken"
        /// (UtilityBinding.storePlayerToken); empty when none is stored.
        /// </summary>
        public static Dictionary<string, object> GetGalnovoAccessInfo()
        {
            Dictionary<string, object> info = new Dictionary<string, object>();
            string token = UtilityBinding.getPlayerToken("galnovoAccessToken");
            if (!string.IsNullOrEmpty(token))
            {
                info.Add("galnovoAccessToken", token);
            }
            return info;
        }

        // The player key stored in the keychain (UtilityBinding.storePlayerKey); empty when none.
        public static string getPlayerKey()
        {
            return UtilityBinding.getPlayerKey();
        }

        public static string GetNetwork(NetworkType type)
        {
            return type == NetworkType.Facebook ? "fb" : "galnovo";
        }

        public static string Platform
        {
            get
            {
#if UNITY_ANDROID
                return "android";
#else
                return "ios";
#endif
            }
        }

        // The folder of device-specific asset bundles.
        public static string GetDeviceTypeKey()
        {
            return Platform;
        }

        // The game's only server is reached on the local machine, so the network counts as up.
        public static bool IsNetworkNotAvailable()
        {
            return false;
        }

        public static string getConnectionType()
        {
            return IsNetworkNotAvailable() ? "none" : "wifi";
        }
        #endregion

        #region Screen
        /// <summary>
        /// The UI root keeps the designed 640 x 960 fully on screen: a taller screen gets more root
        /// height (640 x 1136 gives 1136), a wider one more root width (768 x 1024 gives 720).
        /// </summary>
        public static int RootScreenHeight()
        {
            if (!IsHigherScreen())
            {
                return designedHeight;
            }
            return Mathf.RoundToInt((float)designedWidth * Screen.height / Screen.width);
        }

        public static int RootScreenWidth()
        {
            if (!IsWiderScreen())
            {
                return designedWidth;
            }
            return Mathf.RoundToInt((float)designedHeight * Screen.width / Screen.height);
        }

        public static bool IsHigherScreen()
        {
            return Screen.width > 0 && (long)Screen.height * designedWidth > (long)Screen.width * designedHeight;
        }

        public static bool IsWiderScreen()
        {
            return Screen.height > 0 && (long)Screen.height * designedWidth < (long)Screen.width * designedHeight;
        }
        #endregion
    }
}
