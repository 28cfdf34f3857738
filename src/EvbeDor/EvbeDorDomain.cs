// Every server address the game calls: the base address from GAME_SERVER_URL, else BH6Constants.GAME_SERVER_URL.
using System;

namespace EvbeDor
{
    /// <summary>
    /// Base = the environment variable GAME_SERVER_URL when set, else BH6Constants.GAME_SERVER_URL,
    /// always ending in "/". Account calls are UrlGalnovoLiveServer (Base + "live/") + a path below,
    /// game calls GameServerBaseUrl (Base) + a path below. Game paths end in "?" because HttpTask
    /// appends "&amp;GB_CHECKSUM=..." to them. The server serves exactly these:
    ///   live/guest_login, live/check_guest, live/reset_password, live/update_user_info,
    ///   live/verify_receipt, live/log_device (EvbeDorConstants.LogDeviceUrl),
    ///   live/bind/{network}/{deleteFacebookToken 0|1}, live/bind/{network},
    ///   live/device_token?app_key=..&amp;access_token=..&amp;platform=..&amp;device_token=..  (POST, empty body)
    ///   game/time (GET), game/login?, game/connect?, game/map_social?, game/migrate_social?,
    ///   game/migrate_device?, game/friend_update?, game/strangers?, game/friend_requests?,
    ///   game/friend_search_key?, game/friend_search_social?, game/gacha_data?, game/do_gacha?,
    ///   game/inbox?, game/inbox_send_gift?, game/inbox_update?, game/event_main?, game/event_start?,
    ///   game/event_continue?, game/event_progress?, game/event_end?, game/refill_energy?, game/shop?,
    ///   game/s3_game_state_auth?, game/s3_cms_auth?, game/bundles?, game/daily_login?
    /// </summary>
    public static class EvbeDorDomain
    {
        public const string ENV_GAME_SERVER_URL = "GAME_SERVER_URL";

        static string Base
        {
            get
            {
                string url = Environment.GetEnvironmentVariable(ENV_GAME_SERVER_URL);
                if (string.IsNullOrEmpty(url))
                {
                    url = BH6Constants.GAME_SERVER_URL;
                }
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static string GameServerBaseUrl
        {
            get { return Base; }
        }

        public static string UrlGalnovoLiveServer
        {
            get { return Base + "live/"; }
        }

        public static string ClientAppKey
        {
            get { return BH6Constants.GALNOVO_LIVE_APP_KEY; }
        }

        #region Account server (under UrlGalnovoLiveServer)
        public const string GuestLoginUrl = "guest_login";
        public const string CheckGuestAccount = "check_guest";
        public const string ResetPasswordUrl = "reset_password";
        public const string UpdateGalnovoLiveUserInfo = "update_user_info";
        public const string VerifyReceiptUrl = "verify_receipt";
        // {0} network name, {1} 1 to delete the stored Facebook token, else 0
        public const string BindToGalnovoLiveForFacebookUrl = "bind/{0}/{1}";
        // {0} network name
        public const string BindToGalnovoLiveForNetworkUrl = "bind/{0}";
        // {0} app key, {1} access token, {2} platform, {3} device token
        public const string GetGalnovoLiveDeviceTokenRegisterUrl = "device_token?app_key={0}&access_token={1}&platform={2}&device_token={3}";
        #endregion

        #region Game server (under GameServerBaseUrl)
        public const string GetTimeUrl = "game/time";
        public const string LoginUrl = "game/login?";
        public const string ConnectUrl = "game/connect?";
        public const string MapSocialUrl = "game/map_social?";
        public const string MigrateSocialUrl = "game/migrate_social?";
        public const string MigrateDeviceUrl = "game/migrate_device?";
        public const string GetFriendUpdateUrl = "game/friend_update?";
        public const string GetStrangersUrl = "game/strangers?";
        public const string GetFriendRequestsUrl = "game/friend_requests?";
        public const string GetFriendSearchPlayerKeyUrl = "game/friend_search_key?";
        public const string GetFriendSearchSocialIdUrl = "game/friend_search_social?";
        public const string GetGachaDataUrl = "game/gacha_data?";
        public const string DoGachaUrl = "game/do_gacha?";
        public const string GetInboxDataUrl = "game/inbox?";
        public const string GetInboxSendGiftUrl = "game/inbox_send_gift?";
        public const string UpdateServerInboxDataUrl = "game/inbox_update?";
        public const string GetEventMainUrl = "game/event_main?";
        public const string GetStartEventUrl = "game/event_start?";
        public const string GetContinueEventUrl = "game/event_continue?";
        public const string GetEventProgressUrl = "game/event_progress?";
        public const string GetEventEndUrl = "game/event_end?";
        public const string GetRefillEnergyUrl = "game/refill_energy?";
        public const string GetShopUrl = "game/shop?";
        public const string GetS3GameStateAuthenticationUrl = "game/s3_game_state_auth?";
        public const string GetS3CMSAuthenticationUrl = "game/s3_cms_auth?";
        public const string GetBundleURL = "game/bundles?";
        public const string GetDailyLoginUrl = "game/daily_login?";
        #endregion
    }
}
