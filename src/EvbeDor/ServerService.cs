using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace EvbeDor
{
    /// <summary>
    /// Builds requests for two backends. Account calls go to UrlGalnovoLiveServer with a
    /// form-escaped body and ServerType.GalnovoLive. Game calls go to GameServerBaseUrl with a
    /// body from GetPostData and ServerType.EvbeDor. Every method returns the HttpTask from
    /// HttpService and leaves the response to the callback.
    /// </summary>
    public class ServerService : CSingleton
    {
		public ServerService ()
		{
            
		}

		// ########### MULTIMEDIA SERVERS #################
		// Function to bind account with GalnovoLive for a facebook account
		public HttpTask LoginToGalnovoLive(string networkType, string userName, string password, int tag, GalnovoAction callback = null)
		{
			// This reuses the Facebook bind URL with "0" as its second argument. That is the same
			// URL BindNetworkOnGalnovoLive builds for Facebook when deleteToken is false.
			string url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.BindToGalnovoLiveForFacebookUrl, networkType, "0");

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();
			// Dictionary.Add throws ArgumentException on a duplicate key, so "username" and
			// "password" must not already be among the device and token parameters.
			postData.Add("username", userName);
			postData.Add("password", password);

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("================================================================================    URL :" + url.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to bind account with GalnovoLive for a facebook account
		public HttpTask LoginToGalnovoLiveForNetwork(string networkType, string networkAccessToken, string networkUserId, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.BindToGalnovoLiveForFacebookUrl, networkType, "0");

			// The user id comes first and the token second, joined by a pipe, under a key named
			// after the network. For example, networkType "fb", id "42" and token "abc" give
			// fb_access_info=42|abc.
			string accessInfo = networkUserId + "|" + networkAccessToken;
			string accessInfoData = networkType + "_access_info";

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();
			postData.Add(accessInfoData, accessInfo);

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("********************************************************************************   URL :" + url.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to reset password of the GalnovoLive account
		public HttpTask ResetGalnovoLivePassword(string userName, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorDomain.ResetPasswordUrl;

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();
			postData.Add("username", userName);

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("URL :" + url.ToString());
            D.Log("escapedQueryStr :" + escapedQueryStr.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to log in to GalnovoLive as a guest
		public HttpTask LoginToGalnovoLiveAsGuest(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorDomain.GuestLoginUrl;

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("URL :" + url.ToString());
            D.Log("escapedQueryStr :" + escapedQueryStr.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

        // Function to check the guest account on GalnovoLive
		public HttpTask CheckGuestAccount(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorDomain.CheckGuestAccount;

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("URL :" + url.ToString());
            D.Log("escapedQueryStr :" + escapedQueryStr.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to sign up account with GalnovoLive
		public HttpTask SignUpToGalnovoLive(string networkType, string userName, string password, int tag, GalnovoAction callback = null)
		{
			// Sign-up uses the generic network bind URL, which takes only the network type. It
			// does not use the Facebook URL with its delete-token flag.
			string url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.BindToGalnovoLiveForNetworkUrl, networkType);

			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();
			postData.Add("username", userName);
			postData.Add("password", password);

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("URL :" + url.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to bind app account with galnovo live account
		public HttpTask BindNetworkOnGalnovoLive(string networkAccessToken, string networkType, string networkUserId, string userName, string password, bool deleteToken, int tag, GalnovoAction callback = null)
		{
			string url;
			// Only Facebook gets the URL with a delete-token flag, written as 1 or 0. Every other
			// network uses the generic bind URL. The test is an ordinal string match against
			// GetNetwork's result.
			if(networkType == EvbeDorUtilities.GetNetwork(NetworkType.Facebook))
			{
				int deleteFacebookToken = deleteToken ? 1 : 0;
				url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.BindToGalnovoLiveForFacebookUrl, networkType, deleteFacebookToken);
			}
			else
			{
				url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.BindToGalnovoLiveForNetworkUrl, networkType);
			}
			
			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();

			// The body choice keys on a different network than the URL choice. GalnovoLive sends
			// user name and password and ignores token and user id. Every other network, Facebook
			// included, sends the pipe-joined access info and ignores user name and password.
			if(networkType == EvbeDorUtilities.GetNetwork(NetworkType.GalnovoLive))
			{
				postData.Add("username", userName);
				postData.Add("password", password);
			}
			else
			{
				string accessInfo = networkUserId + "|" + networkAccessToken;
				string accessInfoData = networkType + "_access_info";
				postData.Add(accessInfoData, accessInfo);
			}

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);

            D.Log("URL :" + url.ToString());
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}


		// Function to log the device info to GalnovoLive
		public HttpTask LogDeviceToGalnovoLive(string userId, string token, string logType, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorConstants.LogDeviceUrl;

			// This starts from an empty dictionary instead of GetDeviceAndTokenParams, so the
			// token passed in is the only token sent.
			Dictionary<String, String> postData = new Dictionary<string, string>();
			postData.Add("log_type", logType);
			postData.Add("token", token);

            Dictionary<String, String> messageData = new Dictionary<string, string>();
			messageData.Add("user_id", userId);
            messageData.Add("deviceModel", UnityEngine.SystemInfo.deviceModel);
            messageData.Add("OSType", EvbeDorUtilities.Platform);
            messageData.Add("deviceOS", UnityEngine.SystemInfo.operatingSystem);
            messageData.Add("network", EvbeDorUtilities.getConnectionType());
            // The device details become one JSON string, sent as the value of the single "message"
            // field. That value is then escaped along with the other fields.
            string messageStr = JsonFx.Json.JsonWriter.Serialize(messageData);
			postData.Add("message", messageStr);

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		// Function to update GalnovoLive user info
		public HttpTask UpdateGalnovoLiveUserInfo(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorDomain.UpdateGalnovoLiveUserInfo;
			
			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();

			string escapedQueryStr = EvbeDorUtilities.EscapeQueryStringFromDictionary(postData);
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, tag, ServerType.GalnovoLive, callback, true, true);

			return httpTask;
		}

		// ---------------------------------------------------------------------
		// Verify Receipt
		// ---------------------------------------------------------------------
		public HttpTask VerifyReceipt(AppstoreItem appstoreItem, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.UrlGalnovoLiveServer + EvbeDorDomain.VerifyReceiptUrl;
			
			Dictionary<String, String> postData = EvbeDorUtilities.GetDeviceAndTokenParams();
			// Null or empty fields are left out rather than sent empty. appstoreItem and its
			// PaymentTransaction must be non-null, since their members are read directly.
			if (! String.IsNullOrEmpty(appstoreItem.productId))
			{
				postData.Add("productId", appstoreItem.productId);
			}
			if (!String.IsNullOrEmpty(appstoreItem.itemId))
			{
				postData.Add("referenceId", appstoreItem.itemId);
			}
			if (!String.IsNullOrEmpty(appstoreItem.PaymentTransaction.transactionIdentifier))
			{
				postData.Add("transactionId", appstoreItem.PaymentTransaction.transactionIdentifier);
			}
			if (!String.IsNullOrEmpty(appstoreItem.PaymentTransaction.transactionReceipt))
			{
				postData.Add("receipt", EvbeDorUtilities.URLEncodedString(appstoreItem.PaymentTransaction.transactionReceipt));
			}
			// Unlike the other account calls, this body is JSON rather than an escaped query
			// string. The receipt is URL-encoded on its own before being placed in it.
			string escapedQueryStr = JsonFx.Json.JsonWriter.Serialize(postData);
			UnityEngine.Debug.Log(escapedQueryStr);
			// There is no tag parameter; the task always carries tag 0.
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, escapedQueryStr, 0, ServerType.GalnovoLive, callback, true, true);
			return httpTask;
		}

		public HttpTask RegisterGalnovoLiveDeviceToken(string deviceToken, int tag, GalnovoAction callback = null)
        {
            Dictionary<string, object> galnovoAccessInfo = EvbeDorUtilities.GetGalnovoAccessInfo();
            // With no stored access info the token is null, and String.Format writes a null
            // argument as an empty string, so the URL is still built. If the dictionary is
            // non-empty but lacks "galnovoAccessToken", the indexer throws KeyNotFoundException.
            string galnovoAccessToken = galnovoAccessInfo.Count != 0 ? galnovoAccessInfo["galnovoAccessToken"].ToString() : null;

            string url = EvbeDorDomain.UrlGalnovoLiveServer + String.Format(EvbeDorDomain.GetGalnovoLiveDeviceTokenRegisterUrl, EvbeDorDomain.ClientAppKey, galnovoAccessToken, EvbeDorUtilities.Platform, deviceToken);

            D.Log("ADUtilService---->remote url is " + EvbeDorDomain.UrlGalnovoLiveServer);

            // All values travel in the URL, so the body is empty.
            HttpTask httpTask =  Service.Get<HttpService>().POST(url, string.Empty, tag, ServerType.GalnovoLive, callback, true, true);
            return httpTask;
        }
  		// ####### GAME SERVER #########

        // Function to Call the Galnovo Game API to get the current server time
		public HttpTask GetTime(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetTimeUrl;

			// This is the only GET call and the only one tagged ServerType.GameServer; it sends no
			// body.
			HttpTask httpTask =  Service.Get<HttpService>().GET(url, tag, ServerType.GameServer, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to login to the game server
		public HttpTask Login(int tag, long time, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.LoginUrl;

			Dictionary<String, object> api_params = new Dictionary<string, object>();
			api_params.Add("time", time);
			string postData = EvbeDorUtilities.GetPostData(api_params, true, false, false);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to do connect to the game server
		public HttpTask Connect(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.ConnectUrl;
			
			string postData = EvbeDorUtilities.GetPostData(null, true, true, true);
			
			// The trailing true is the same POST argument that GetEventData exposes as bWaitMeta.
			// Connect always sets it.
			HttpTask httpTask = Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback, false, false, true);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to map the social account
		public HttpTask MapSocial(string name, string social_id, TYPE_SOCIAL social_type, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.MapSocialUrl;
			
			Dictionary<String, object> api_params = new Dictionary<string, object>();
			api_params.Add("name", name);
			api_params.Add("social_id", social_id);
			// The enum is narrowed to a byte so it is sent as a number. In the default unchecked
			// context a value above 255 would wrap, so TYPE_SOCIAL values must stay within 0 to
			// 255.
			api_params.Add("social_type", (byte)social_type);
			
			string postData = EvbeDorUtilities.GetPostData(api_params, false);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to migration
		public HttpTask MigrateSocial(string name, string social_id, TYPE_SOCIAL social_type, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.MigrateSocialUrl;
			
			Dictionary<String, object> api_params = new Dictionary<string, object>();
			api_params.Add("name", name);
			api_params.Add("social_id", social_id);
			// The same byte range rule as in MapSocial applies here.
			api_params.Add("social_type", (byte)social_type);
			
			string post_data = EvbeDorUtilities.GetPostData(api_params, true, true);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, post_data, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to migrate the device
		public HttpTask MigrateDevice(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.MigrateDeviceUrl;
			
			string postData = EvbeDorUtilities.GetPostData(null, true, true);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to update the friends list
		public HttpTask UpdateFriends(List<string> addedFriends, List<string> deletedFriends, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetFriendUpdateUrl;
			
			// With both lists null, no dictionary is made and GetPostData receives null, as in the
			// calls without parameters. An empty list is still added and sent under its key.
			Dictionary<String, object> api_params = (addedFriends != null || deletedFriends != null) ?  new Dictionary<string, object>() : null;
			if (addedFriends != null)
			{
				api_params.Add("add_friend_key", addedFriends);
			}
			
			if (deletedFriends != null)
			{
				api_params.Add("del_friend_key", deletedFriends);
			}
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to get the strangers list
		public HttpTask GetStrangers(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetStrangersUrl;
			
			string postData = EvbeDorUtilities.GetPostData(null, true, true);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to get the friend requests
		public HttpTask GetFriendRequests(uint count, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetFriendRequestsUrl;
			Dictionary<String, object> api_params = new Dictionary<string, object>();
			// Taking a uint keeps the requested count from being negative.
			api_params.Add("friend_request_number", count);
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to search the friend
		// it returns a user info list
		public HttpTask SearchFriendByPlayerKey(string playerKey, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetFriendSearchPlayerKeyUrl;
			Dictionary<String, object> api_params = new Dictionary<string, object>();
			api_params.Add("friend_key", playerKey);
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to search the friend
		// it returns a user info list
		public HttpTask SearchFriendBySocialID(string socialId, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetFriendSearchSocialIdUrl;
			Dictionary<String, object> api_params = new Dictionary<string, object>();
			api_params.Add("social_id", socialId);
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		////////////////////////////////////////////////////////////
		///             GACHA SYSTEM
		///     GetGachaData --> DoGacha
		////////////////////////////////////////////////////////////
		// Function to Call the Galnovo Game API to start the load gacha data
		public HttpTask GetGachaData(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetGachaDataUrl;
			
			string postData = EvbeDorUtilities.GetPostData(null, true, true);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to start the do gacha
		public HttpTask DoGacha(int gachaID, bool playerHasDLC, int gachaSeq, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.DoGachaUrl;
			Dictionary<String, object> api_params = new Dictionary<string, object>();

			api_params.Add("gacha_type_id", gachaID);
			// The bool is sent as 1 or 0.
			api_params.Add("gacha_state", playerHasDLC ? 1 : 0);
			api_params.Add("gacha_seq", gachaSeq);
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		////////////////////////////////////////////////////////////
		///             INBOX SYSTEM
		////////////////////////////////////////////////////////////
		// Function to Call the Galnovo Game API to get the message list
		public HttpTask GetInboxData(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetInboxDataUrl;
			
			string postData = EvbeDorUtilities.GetPostData(null, true, true);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to send the gift
		public HttpTask SendInboxGift(Dictionary<String, object> api_params, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetInboxSendGiftUrl;
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to update the inbox list when claim or viewed message
		public HttpTask UpdateServerInboxData(List<int> viewedInboxBroadcast, List<int> viewedInboxPlayer, List<int> claimedInboxBroadcast, List<int> claimedInboxPlayer, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.UpdateServerInboxDataUrl;

			Dictionary<String, object> api_params = new Dictionary<string, object>();
			// All four lists are added as given, including null or empty ones, so each key is
			// always present.
			api_params.Add("viewed_broadcast_message",	viewedInboxBroadcast);
			api_params.Add("viewed_player_message",		viewedInboxPlayer);
			api_params.Add("claimed_broadcast_message",	claimedInboxBroadcast);
			api_params.Add("claimed_player_message",	claimedInboxPlayer);


			string postData = EvbeDorUtilities.GetPostData(api_params);

			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		////////////////////////////////////////////////////////////
		///             EVENT SYSTEM
		////////////////////////////////////////////////////////////
		// Function to Call the Galnovo Game API to start the get Event data
		public HttpTask GetEventData(int tag, GalnovoAction callback = null, bool bWaitMeta = false)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetEventMainUrl;
			// The cast fixes which GetPostData overload receives the null.
			string postData = EvbeDorUtilities.GetPostData((Dictionary<String, object>) null, true);
			// bWaitMeta is forwarded as the eighth POST argument, which Connect always sets to
			// true.
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback, false, false, bWaitMeta);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to start the do event
		public HttpTask StartEvent(Dictionary<String, object> api_params, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetStartEventUrl;
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to continue the event
		public HttpTask ContinueEvent(Dictionary<String, object> api_params, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetContinueEventUrl;
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to report the event progress
		public HttpTask EventProgress(Dictionary<String, object> api_params, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetEventProgressUrl;
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to end the event
		public HttpTask EventEnd(Dictionary<String, object> api_params, int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetEventEndUrl;
			
			string postData = EvbeDorUtilities.GetPostData(api_params);
			
			HttpTask httpTask = Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback, true);
			return httpTask;
		}

		////////////////////////////////////////////////////////////
		///             SHOP SYSTEM
		////////////////////////////////////////////////////////////
		// Function to Call the Galnovo Game API to refill arena energy
		public HttpTask RefillArenaEnergy(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetRefillEnergyUrl;
			string postData = EvbeDorUtilities.GetPostData();
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback, true, true);
			return httpTask;
		}
		
		// Function to Call the Galnovo Game API to shop list
		public HttpTask GetShopData(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetShopUrl;

			string postData = EvbeDorUtilities.GetPostData();

			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback, true);

			return httpTask;
		}

		////////////////////////////////////////////////////////////
		///             DLC SYSTEM
		////////////////////////////////////////////////////////////
		// Function to Call the Galnovo Game API to get AWS Authentication details
		public HttpTask GetS3GameStateAuthenticationDetails(bool forceRefresh = false, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetS3GameStateAuthenticationUrl;

            string postData;
			// Setting forceRefresh adds force_refresh=1. The GetPostData flags differ between the
			// two branches, and from those in GetS3CMSAuthenticationDetails, so each branch is its
			// own request shape. There is no tag parameter; the task always carries tag 0.
			if(forceRefresh)
			{
				Dictionary<String, object> api_params = new Dictionary<string, object>();
				api_params.Add("force_refresh", 1);
				postData = EvbeDorUtilities.GetPostData(api_params);
			}
			else
			{
				postData = EvbeDorUtilities.GetPostData(null, true, false);
			}
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, 0, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to get AWS Authentication details
		public HttpTask GetS3CMSAuthenticationDetails(bool forceRefresh = false, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetS3CMSAuthenticationUrl;

            string postData;
			// This mirrors GetS3GameStateAuthenticationDetails, but here the explicit flags sit on
			// the refresh branch and the other branch uses the defaults.
			if(forceRefresh)
			{
				Dictionary<String, object> api_params = new Dictionary<string, object>();
				api_params.Add("force_refresh", 1);
				postData = EvbeDorUtilities.GetPostData(api_params, true, false);
			}
			else
			{
				postData = EvbeDorUtilities.GetPostData();
			}
			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, 0, ServerType.EvbeDor, callback);
			return httpTask;
		}

		// Function to Call the Galnovo Game API to get the bundle data
		public HttpTask GetBundleData(int tag, GalnovoAction callback = null)
		{
			string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetBundleURL;

			string postData = EvbeDorUtilities.GetPostData();

			HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);

			return httpTask;
		}

        ////////////////////////////////////////////////////////////
        ///             DAILY LOGIN REWARD SYSTEM
        ////////////////////////////////////////////////////////////
        // Function to Call the Galnovo Game API to start the do daily login reward
        public HttpTask GetDailyLoginReward(int tag, GalnovoAction callback = null)
        {
            string url = EvbeDorDomain.GameServerBaseUrl + EvbeDorDomain.GetDailyLoginUrl;
            
            string postData = EvbeDorUtilities.GetPostData(null, true, true);
            HttpTask httpTask =  Service.Get<HttpService>().POST(url, postData, tag, ServerType.EvbeDor, callback);
            
            return httpTask;
        }
    }
}
