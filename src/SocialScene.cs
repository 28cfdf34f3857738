/*
 * Runs a social menu with a main page and three sub-pages (search, friend list, friend requests),
 * moving between them with slide animations. Awake fills in the localized button labels and shows
 * only the main page. Start sets the HUD title and, when there is no player or no player key, adds
 * a BasicGameLoader and shows a polling popup that the loader's connect callbacks later hide. Each
 * sub-page button activates its page, slides the main page out and the sub-page in, and
 * BackButtonPressed reverses this.
 */
using UnityEngine;
using System;
using EvbeDor;

public class SocialScene : MonoBehaviour {
	public GameObject mainPage;
	public GameObject searchPage;
	public GameObject listPage;
	public GameObject requestsPage; 
	
	public UILabel LabelSearchFriends;
	public UILabel LabelFriendsList;
	public UILabel LabelFriendsRequests;
	public UILabel LabelInbox;

	/// <summary>
	/// Set only when Start finds no player or no key; the loader is added as a component on this
	/// same object.
	/// </summary>
	BasicGameLoader _loader;

	void Awake() {
		AnalyticsManager.trackViewCount("SOCIAL_PAGE");
		
		LabelSearchFriends.text 	= Text.Get("BUTTON_SEARCH_FRIENDS");
		LabelFriendsList.text 		= Text.Get("BUTTON_FRIENDS_LIST");
		LabelFriendsRequests.text 	= Text.Get("BUTTON_FRIENDS_REQUESTS");
		LabelInbox.text 			= Text.Get("BUTTON_INBOX");
		
		mainPage.SetActive(true);
		searchPage.SetActive(false);
		listPage.SetActive(false);
		requestsPage.SetActive(false);
	}
	
	
	// Use this for initialization
	void Start () {
		EvbeDor.Service.Get<HUDService>().SetHUDTitle(Text.Get("HUD_SOCIAL"));
		
		// A connection starts if either the player is missing or the key is empty. When the
		// network is down it returns before subscribing or showing the polling popup.
		if (GameUtility.GetGamePlayer() == null || String.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey())) {
			if (EvbeDorUtilities.IsNetworkNotAvailable()) {
				Service.Get<PopupService>().ShowNetworkUnAvailable();
				return;
			}
			// The events are static on BasicGameLoader and are subscribed before InitializeGame,
			// so the handlers are in place before the load begins.
			BasicGameLoader.OnConnectSuccess += ConnectSuccess;
			BasicGameLoader.OnConnectFail += ConnectFail;
			_loader = gameObject.AddComponent (typeof(BasicGameLoader)) as BasicGameLoader;
			_loader.InitializeGame();

			
			// The polling popup stays up until ConnectSuccess or ConnectFail hides it.
			Service.Get<PopupService>().ShowPolling(string.Empty);
		}
	}
	
	void ConnectSuccess() {

		Service.Get<PopupService>().HidePolling();
	}
	
	/// <summary>
	/// Failure only hides the polling popup; no further message is shown here.
	/// </summary>
	void ConnectFail()
	{
		Service.Get<PopupService>().HidePolling(); 
	}
	
	// Page Buttons Function
	public void SearchButtonPressed()
	{
		// Only the search page checks the network before opening.
		if (EvbeDorUtilities.IsNetworkNotAvailable()) {
			Service.Get<PopupService>().ShowNetworkUnAvailable();
			return;
		}

		searchPage.SetActive(true); 

		mainPage.DoSlideOut(0f);
		
		searchPage.DoSlideIn(0.25f);
	}
	
	public void FriendListButtonPressed()
	{
		Debug.Log ("FriendListButtonPressed");

		// The button does nothing while GetGamePlayer returns null.
		if (GameUtility.GetGamePlayer() == null) {
			return;
		}

		listPage.SetActive(true); 

		mainPage.DoSlideOut(0f);
		
		listPage.DoSlideIn(0.25f);
		
		// The list page is already shown behind this popup; its OK button calls BackButtonPressed
		// to return to the main page.
		if (GameUtility.GetGamePlayer().getFriends().Count <= 0) {
			Service.Get<PopupService>().ShowGeneralPopup(Text.Get ("NO_FRIENDS_TITLE"),
			                       Text.Get ("NO_FRIENDS_BODY"),
			                       ErrorType.OtherErrors,
			                       Text.Get ("BUTTON_OK"),
			                       delegate (object[] action) { BackButtonPressed(); },
			                       string.Empty, null, true);
		}


		// The view is counted even when the list is empty.
		AnalyticsManager.trackViewCount("FRIEND_LIST_PAGE");

	}
	
	public void FriendRequestsButtonPressed()
	{
		Debug.Log ("FriendRequestsButtonPressed");

		if (GameUtility.GetGamePlayer() == null) {
			return;
		}

		requestsPage.SetActive(true); 

		mainPage.DoSlideOut(0f);
		
		requestsPage.DoSlideIn(0.25f);
		
		if (GameUtility.GetGamePlayer().getFriendRequests().Count <= 0) {
			Service.Get<PopupService>().ShowGeneralPopup(Text.Get ("NO_FRIEND_REQUESTS_TITLE"),
			                       Text.Get ("NO_FRIEND_REQUESTS_BODY"),
			                       ErrorType.OtherErrors,
			                       Text.Get ("BUTTON_OK"),
			                       delegate (object[] action) { BackButtonPressed(); },
			                       string.Empty,
			                       null, true);
		}

		AnalyticsManager.trackViewCount("FRIEND_REQUEST_PAGE");

	}
	
	/// <summary>
	/// Slides all three sub-pages out whichever one is open, so the same handler serves every
	/// sub-page and the empty-list popups.
	/// </summary>
	public void BackButtonPressed()
	{		
		searchPage.DoSlideOut(0f);

		listPage.DoSlideOut(0f);
		
		requestsPage.DoSlideOut(0f);
		
		mainPage.DoSlideIn(0.25f);
	}

	public void RejectAllFriendRequests()
	{
		
		// Confirmation popup: OK rejects every request, deactivates the requests page and reruns
		// FriendRequestsButtonPressed to show it again, with the no-requests popup if the list is
		// then empty; Cancel passes a null callback.
		Service.Get<PopupService>().ShowGeneralPopup(Text.Get ("REJECT_ALL_FRIEND_REQUESTS_TITLE"),
		                       Text.Get ("REJECT_ALL_FRIEND_REQUESTS_BODY"),
		                       ErrorType.OtherErrors,
		                       Text.Get ("BUTTON_OK"),
		                       delegate (object[] action) { 
									GameUtility.GetGamePlayer().RejectAllFriendRequests();

									requestsPage.SetActive(false); 
									FriendRequestsButtonPressed(); 
							}, 
		                       Text.Get ("BUTTON_CANCEL"),
		                       null, true);
	}
	
	public void SortFriends()
	{
	}

	public bool IsMainPageActive() {
		return mainPage.activeSelf;
	}
	
	
	/// <summary>
	/// Returns to the quest view through the HUD service, then closes the topmost popup.
	/// </summary>
	void OnBackClicked(GameObject objClicked) {
		Service.Get<HUDService>().BackToQuest();
		Service.Get<PopupService>().CloseTopestPopup(false);

	}
}
