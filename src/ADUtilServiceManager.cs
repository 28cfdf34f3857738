/*
 * Exposes static wrappers that forward straight to ADUtilServiceBinding, and instance handlers
 * that receive string callbacks, log them and re-raise them through the static events. MakeAlive
 * must run first so that one component exists on a GameObject that survives scene loads; the
 * instance handlers live on that component. GameStatus.RatingApp is shared state: AskForReview
 * sets it, and OnRateInAppClickedButton clears it. The back and menu handlers are gated by
 * PopupService.IsPolling, and the menu handler also needs GameStatus.IdleInGame.
 */
using System;
using UnityEngine;
using EvbeDor;
using Raltero;
using UnityExtensions;
using System.Collections;

public class ADUtilServiceManager : MonoBehaviour
{
	/// <summary>
	/// Cached singleton, null until MakeAlive runs; later calls reuse it.
	/// </summary>
	private static ADUtilServiceManager s_instance;

	private static GameObject s_gameObject;

	public static string AndroidProjectID = "YOUR_ANDROID_PROJECT_ID";

	public static event Action<string> remoteRegistrationDidSucceed;

	public static event Action<string> remoteRegistrationDidFail;

	public static event Action<string> remoteNotificationWasReceived;

	public static event Action<string> galnovoLiveRegistrationDidSucceed;

	public static event Action<string> galnovoLiveRegistrationDidFail;

	public static event Action<string> alertRateInAppClickedButton;

	public static event Action onAndroidBackClicked;

	public static event Action onAndroidMenuClicked;

	public static void MakeAlive()
	{
		// Once an instance is cached, repeated calls do nothing.
		if (s_instance == null)
		{
			// Searching the scene first means a component already placed in a scene is adopted
			// instead of being duplicated.
			s_instance = (UnityEngine.Object.FindObjectOfType(typeof(ADUtilServiceManager)) as ADUtilServiceManager);
			if (s_instance == null)
			{
				// Reached only when no component exists anywhere; if one was found in the scene,
				// s_gameObject stays null.
				s_gameObject = new GameObject("ADUtilServiceManager");
				s_instance = s_gameObject.AddComponent<ADUtilServiceManager>();
			}
		}
	}

	private void Awake()
	{
		// Keeps the object across scene changes, so the handlers and their events keep working
		// after a load.
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	public static ADUIInterfaceOrientation GetStatusBarOrientation()
	{
		return ADUtilServiceBinding.getStatusBarOrientation();
	}

	public static void CreateMIOptimizer()
	{
		ADUtilServiceBinding.CreateMIOptimizer();
	}

	public static void RegisterForRemoteNotifcations(string remoteUri, ADRemoteNotificationType types)
	{
		ADUtilServiceBinding.registerForRemoteNotifcations(remoteUri, types);
	}

	public static void UnRegisterForRemoteNotifcations()
	{
		ADUtilServiceBinding.unregisterForRemoteNotifcations();
	}

	public static ADRemoteNotificationType getEnabledRemoteNotificationTypes()
	{
		return ADUtilServiceBinding.getEnabledRemoteNotificationTypes();
	}

	public static int getBadgeCount()
	{
		return ADUtilServiceBinding.getBadgeCount();
	}

	public static void setBadgeCount(int badgeCount)
	{
		ADUtilServiceBinding.setBadgeCount(badgeCount);
	}

	public static void RegisterLocalNotifications(string content, int afterSeconds)
	{
		ADUtilServiceBinding.registerForLocalNotifications(content, afterSeconds);
	}

	public static void UnRegisterLocalNotificatinos()
	{
		ADUtilServiceBinding.unregisterForLocalNotifications();
	}

	public static int GetCurrentTimeZone()
	{
		return ADUtilServiceBinding.getCurrentTimeZone();
	}

	public static string GetCurrentLocale()
	{
		return ADUtilServiceBinding.getCurrentLocale();
	}

	public static string GetCurrentDeviceLocale()
	{
		return ADUtilServiceBinding.getCurrentDeviceLocale();
	}

	public static bool NeedToShowReview()
	{
		return ADUtilServiceBinding.needToShowReview();
	}

	public static void AskForReview(string p_Url, string p_Title, string p_Body, string p_Btn1, string p_Btn2, string p_Btn3)
	{
		// Set before the prompt is shown and left true until OnRateInAppClickedButton clears it.
		GameStatus.RatingApp = true;
		ADUtilServiceBinding.askForReview(p_Url, p_Title, p_Body, p_Btn1, p_Btn2, p_Btn3);
	}

	public static void ZipLogFile()
	{
		ADUtilServiceBinding.zipLogFile();
	}

	public void OnRemoteRegistrationDidSucceed(string deviceToken)
	{
		UnityEngine.Debug.Log("OnRemoteRegistrationDidSucceed : " + deviceToken);
		// With no subscribers, the callback is only logged and then dropped.
		if (ADUtilServiceManager.remoteRegistrationDidSucceed != null)
		{
			ADUtilServiceManager.remoteRegistrationDidSucceed(deviceToken);
		}
	}

	public void OnRemoteRegistrationDidFail(string error)
	{
		UnityEngine.Debug.Log("OnRemoteRegistrationDidFail : " + error);
		if (ADUtilServiceManager.remoteRegistrationDidFail != null)
		{
			ADUtilServiceManager.remoteRegistrationDidFail(error);
		}
	}

	public void OnRemoteNotificationWasReceived(string json)
	{
		UnityEngine.Debug.Log("OnRemoteNotificationWasReceived : " + json);
		if (ADUtilServiceManager.remoteNotificationWasReceived != null)
		{
			ADUtilServiceManager.remoteNotificationWasReceived(json);
		}
	}

	/// <summary>
	/// The argument is passed on unchanged, whatever it holds.
	/// </summary>
	public void OnGalnovoLiveRegistrationDidSucceed(string empty)
	{
		UnityEngine.Debug.Log("OnGalnovoLiveRegistrationDidSucceed : " + empty);
		if (ADUtilServiceManager.galnovoLiveRegistrationDidSucceed != null)
		{
			ADUtilServiceManager.galnovoLiveRegistrationDidSucceed(empty);
		}
	}

	public void OnGalnovoLiveRegistrationDidFail(string error)
	{
		UnityEngine.Debug.Log("OnGalnovoLiveRegistrationDidFail : " + error);
		if (ADUtilServiceManager.galnovoLiveRegistrationDidFail != null)
		{
			ADUtilServiceManager.galnovoLiveRegistrationDidFail(error);
		}
	}

	public void OnAndroidBackClicked()
	{
		// A back press that arrives while the popup service is polling is ignored, not queued.
		if (!Service.Get<PopupService>().IsPolling)
		{
			D.Log("UnityLogCat---->++++on android back button clicked++++", false);
			ADUtilServiceManager.onAndroidBackClicked.InvokeEvent();
		}
	}

	public void OnAndroidMenuClicked()
	{
		// Both conditions must hold: no popup polling and the game idle; otherwise the press is
		// discarded.
		if (!Service.Get<PopupService>().IsPolling && GameStatus.IdleInGame)
		{
			D.Log("UnityLogCat---->++++on android menu button clicked++++", false);
			ADUtilServiceManager.onAndroidMenuClicked.InvokeEvent();
		}
	}

	public void OnRateInAppClickedButton(string title)
	{
		// Cleared even when nobody subscribes, so the rating flag never stays stuck after a button
		// press.
		GameStatus.RatingApp = false;
		if (ADUtilServiceManager.alertRateInAppClickedButton != null)
		{
			ADUtilServiceManager.alertRateInAppClickedButton(title);
		}
	}

	public void OnReceiveMemoryWarning()
	{
		// No event is raised here; the only response is to unload unused assets through
		// AssetService.
		Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
	}

	public static void SetUserData(string userId, int level, int friendCount)
	{
		ADUtilServiceBinding.setUserData(userId, level, friendCount);
	}

	public static void TrackPruchase(string productId, string currency, double price)
	{
		ADUtilServiceBinding.trackPurchase(productId, currency, price);
	}

	private IEnumerator RegisterDeviceTokenCoroutine(string deviceToken)
	{
		D.Log("UnityLogCat---->start device token galnovo live registration", false);
		HttpTask request = Service.Get<ServerService>().RegisterGalnovoLiveDeviceToken(deviceToken, 1, null);
		yield return request.UntilDone;
		if (request.Response.Status == StatusCode.SUCCESS)
		{
			D.Log("++++++device token registration done++++", false);
			D.Log("UnityLogCat---->device token galnovo live registration done", false);
		}
		yield return null;
	}
}
