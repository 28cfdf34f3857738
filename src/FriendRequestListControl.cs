/*
 * Lists incoming friend requests and lets the player accept or reject them. Each rebuild destroys
 * every row and clones the template once per request, stacking the rows 140 units apart. Accept
 * and reject presses arrive through static events on the row component. Each press opens a
 * confirmation popup whose confirm action calls the player's accept or reject, shows the result
 * and rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

public class FriendRequestListControl : MonoBehaviour
{
	// A bunch of useful variables.
	[SerializeField]
	private GameObject ListPanel;
	
	[SerializeField]
	private GameObject ListItem;
	
	[SerializeField]
	private UILabel TitleLabel;

	private List<SocialPlayer> friendRequests;
	
	private List<GameObject> friendRequestNodes;
	
	private readonly Vector3 NODE_OFFSET = new Vector3(0f, 140f, 0f);
	
	// Use this for initialization
	void Start ()
	{
		TitleLabel.text = Text.Get ("REQUESTS");
		
		// adjust clip range to handle different screen
		Vector4 clips = ListPanel.GetComponent <UIPanel> ().clipRange;
		// Scales the clip height by screen height over designed height; unlike the friend list,
		// the result is not rounded up.
		clips.w *= EvbeDorUtilities.RootScreenHeight () / (float)EvbeDorUtilities.designedHeight;
		ListPanel.GetComponent <UIPanel>().clipRange = clips;
		ListPanel.GetComponent<UIDraggablePanel>().ResetPosition();
		
		updateFriendRequests ();
	}
	
	public void updateFriendRequests()
	{
		friendRequests = GameUtility.GetGamePlayer().getFriendRequests();
		
		CreateFriendRequestNodes ();
		
	}

	private void CreateFriendRequestNodes ()
	{
		// initial
		if (friendRequestNodes == null) {
			friendRequestNodes = new List <GameObject> ();
		}
		
		if (friendRequestNodes.Count > 0) {
			foreach (GameObject node in friendRequestNodes) {
				// Old rows are destroyed rather than pooled, so every refresh makes fresh objects
				// for every request.
				Destroy (node);
			}
			friendRequestNodes.Clear ();
		}
		
		int index = 0;
		foreach (SocialPlayer friend in friendRequests) {
			GameObject node = Instantiate (ListItem) as GameObject;
			node.transform.parent = ListItem.transform.parent;
			node.name = friend.playerKey;
			node.transform.localPosition = ListItem.transform.localPosition;
			node.transform.localScale = ListItem.transform.localScale;
			// Row i sits 140 × i below the template; for example, the third request (index 2) is
			// at -280.
			node.transform.localPosition += (index * -NODE_OFFSET);
			node.SetActive (true);
			
			node.GetComponent <SocialPlayerListItem> ().SetData (friend);
			
			friendRequestNodes.Add (node);
			index++;
		}

		// Hidden after cloning; the clones have already copied its parent, position and scale.
		ListItem.SetActive (false);
	}
	
	void OnEnable () {
		
		// These are static events, so every enabled list hears every row's buttons; OnDisable
		// unsubscribes both.
		SocialPlayerListItem.AcceptButtonPressed += AcceptButtonPressed;
		
		SocialPlayerListItem.RejectButtonPressed += RejectButtonPressed;
		
	}
	
	void OnDisable () {
		
		SocialPlayerListItem.AcceptButtonPressed -= AcceptButtonPressed;
		
		SocialPlayerListItem.RejectButtonPressed -= RejectButtonPressed;
		
	}
	
	// this function is used for pressing the Friend Request.
	// When a friend request is being clicked, nothing will be performed.
	private void OnFriendRequestSelected (GameObject objectClicked)
	{
		Debug.Log ("OnFriendRequestSelected");
		Debug.Log (objectClicked.name);
	}
	
	// this function is used for accepting the request.
	// Refresh the Social Screen.
	public void AcceptButtonPressed (object[] param)
	{
		Debug.Log ("AcceptButtonPressed");
		
		// The row raises this event with its GameObject first and its SocialPlayer second, so
		// index 1 is the requesting player.
		SocialPlayer friend = (SocialPlayer) param [1];
		Debug.Log (friend.playerKey);
		
		Service.Get<PopupService>().ShowGenericSocialPopup (
			Text.Get("ACCEPT_FRIEND_REQUEST_TITLE"),
			friend,
			Text.Get("BUTTON_ACCEPT"),
			(action) => {
				// Runs only from the confirm button; the cancel button is given no callback.
				acceptFriendRequest (friend.playerKey);
			},
			Text.Get("BUTTON_CANCEL"),
			null,
			false
			);
	}
	
	// this function is used for rejecting the request.
	// Refresh the Social Screen.
	public void RejectButtonPressed (object[] param)
	{
		Debug.Log ("RejectButtonPressed");
		
		SocialPlayer friend = (SocialPlayer) param [1];
		Debug.Log (friend.playerKey);
		
		Service.Get<PopupService>().ShowGenericSocialPopup(
			Text.Get("REJECT_FRIEND_REQUEST_TITLE"),
			friend,
			Text.Get("BUTTON_REJECT"),
			(action) => {
				rejectFriendRequest (friend.playerKey);
			},
			Text.Get("BUTTON_CANCEL"),
			null,
			false
			);
	}
	
	private void acceptFriendRequest (string playerKey) {
		// Capacity is checked first; when the list is full, no accept is attempted and only an
		// error popup is shown.
		if (GameUtility.GetGamePlayer().HasCapacityForNewFriend())
		{
			if (GameUtility.GetGamePlayer().AcceptFriendRequest(playerKey))
			{
				Service.Get<PopupService>().ShowGeneralPopup(Text.Get("FRIEND_REQUEST_ACCEPTED_TITLE"), Text.Get("FRIEND_REQUEST_ACCEPTED_BODY"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, string.Empty, null, true);
			}
			else{
				Service.Get<PopupService>().ShowErrorPopup(Text.Get("ERROR_ACCEPTING_FRIEND_REQUEST_TITLE"), Text.Get("ERROR_ACCEPTING_FRIEND_REQUEST_BODY"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, true);
			}
		}
		else
		{
			Service.Get<PopupService>().ShowErrorPopup(Text.Get("NOT_ENOUGH_FRIEND_CAPACITY_TITLE"), Text.Get("NOT_ENOUGH_FRIEND_CAPACITY_BODY"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, true);
		}
		// Reloads the request list whatever the outcome, including after the capacity error.
		updateFriendRequests();
	}
	
	private void rejectFriendRequest (string playerKey) {
		// The popup shown depends on whether the reject call reports success.
		if (GameUtility.GetGamePlayer().RejectFriendRequest(playerKey))
		{
			Service.Get<PopupService>().ShowGeneralPopup(Text.Get("FRIEND_REQUEST_REJECTED_TITLE"), Text.Get("FRIEND_REQUEST_REJECTED_BODY"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, string.Empty, null, true);
		}
		else{
			Service.Get<PopupService>().ShowErrorPopup(Text.Get("ERROR_REJECTING_FRIEND_REQUEST_TITLE"), Text.Get("ERROR_REJECTING_FRIEND_REQUEST_BODY"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, true);
		}
		updateFriendRequests();
	}
}
