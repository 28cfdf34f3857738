/*
 * Shows the player's friends in a scrolling panel while keeping only a few row objects alive.
 * updateFriends reads the list and works out the drag bounds and the row count (createdNodes).
 * CreateFriendNodes then sorts the list and binds the first rows. Each frame, Update maps the
 * scroll offset to the first visible friend and rebinds slot index % createdNodes whenever its
 * name differs from that friend's playerKey. Spare rows wait in NodePool, and tapping a row opens
 * a details popup that rebuilds the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvbeDor;

public class FriendListControl : MonoBehaviour
{
	// A bunch of useful variables.
	[SerializeField]
	private GameObject ListPanel;
	
	[SerializeField]
	private GameObject ListItem;
	
	[SerializeField]
	private UILabel TitleLabel;
	
	[SerializeField]
	private UILabel SortLabel;
	
	[SerializeField]
	private UILabel AmountLabel;
	
	private List<SocialPlayer> friends;
	
	private Dictionary<int, GameObject> friendNodes;
	
	private readonly Vector3 NODE_OFFSET = new Vector3(0f, 140f, 0f);
	
	private Queue<GameObject> NodePool;
	
	private SocialPlayerOrderType sortType;
	
	private CustomBoundsUIDraggablePanel dragPanel;
	
	// the amount of node generated instantly.
	private int createdNodes;
	
	// the position offset of the panel at the top position.
	private float top;
	
	// Use this for initialization
	void Start ()
	{
		TitleLabel.text = Text.Get ("FRIENDS");
			
		// Friend List Panel
		this.dragPanel = ListPanel.GetComponent<CustomBoundsUIDraggablePanel>();
				
		// The panel's y position when Start runs; Update subtracts it from the current position to
		// find how far the list has scrolled.
		this.top = ListPanel.transform.localPosition.y;
		
		// adjust clip range to handle different screen
		Vector4 clips = ListPanel.GetComponent <UIPanel> ().clipRange;
		// For example, a clip height of 700 with a designed height of 960 on a 1136-high screen
		// gives 700 × 1136 / 960 = 828.33, which rounds up to 829.
		clips.w *= EvbeDorUtilities.RootScreenHeight () / (float)EvbeDorUtilities.designedHeight;
		clips.w = Mathf.Ceil (clips.w);
		ListPanel.GetComponent <UIPanel>().clipRange = clips;
		dragPanel.ResetPosition ();
		
		NodePool = new Queue <GameObject> ();
		
		// NodePool must exist before this call, since getNode reads its Count while the first rows
		// are built.
		updateFriends ();
	}
	
	void OnEnable () {
		
		// The event is static, so every enabled list hears every row press; OnDisable removes the
		// handler so a disabled list stops reacting.
		SocialPlayerListItem.ListItemPressed += OnFriendSelected;
		
	}
	
	void OnDisable () {
		
		SocialPlayerListItem.ListItemPressed -= OnFriendSelected;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (friends != null) {
			
			// for lazy node generation use
			if (friends.Count != GameUtility.GetGamePlayer().getFriends().Count) {
				
				updateFriends ();
			}

			// calculate the index offset according to the current position
			float curPos = this.dragPanel.transform.localPosition.y;
			// Rows are 140 units apart. With top at 0 and the panel at 420, (420 - 0) / 140 = 3,
			// minus 1 gives 2, so the range starts one row above the first fully scrolled-to row.
			int firstShowingIndex = (Mathf.FloorToInt((curPos - top) / NODE_OFFSET.y) - 1);
			
			foreach (int index in Enumerable.Range(firstShowingIndex, createdNodes)) {
				// Indices outside the list are skipped, which covers the start of -1 near the top
				// and the tail near the end. When createdNodes is 0 the range is empty, so the
				// modulo below is never reached.
				if (index >= 0 && index < friends.Count) {
					GameObject node = friendNodes[ index % createdNodes ];
					SocialPlayer friend = friends[index];
					// A node's name holds the playerKey it shows, so a matching name means the
					// slot is already bound and is left alone.
					if (node.name.Equals(friend.playerKey) == false) {
						// update node
						updateNode (node, friend);
						// updateNode puts the node back on the template position, so this moves it
						// down 140 units per index; for example, index 8 lands 1120 below the
						// template.
						node.transform.localPosition += (index * -NODE_OFFSET);
						friendNodes[index % createdNodes] = node;
					}
				}
			}
		}
	}

	public void updateUIDraggablePanel()
	{
		Vector4 clips = ListPanel.GetComponent <UIPanel> ().clipRange;
		Bounds bound = NGUIMath.CalculateRelativeWidgetBounds (ListItem.transform, ListItem.transform);
		int amount = friends.Count;
		// The bounds grow by 140 per extra friend and the center moves down by half of that; for
		// example, 5 friends add 560 to the height and shift the center by -280.
		dragPanel.BoundsSize = bound.size + ((amount - 1) * NODE_OFFSET * 1f);
		dragPanel.BoundsCenter = bound.center + ((amount - 1) * (-NODE_OFFSET * 0.5f));
		
		// calculate the amount of node needed at first
		if (dragPanel.scale.x > 0f) {
			createdNodes = Mathf.CeilToInt(clips.z / (NODE_OFFSET.x)) + 2;
		}
		else if (dragPanel.scale.y > 0f) {
			// For a vertical drag, a 700-high clip gives ceil(700 / 140) + 2 = 7 rows. If neither
			// scale axis is positive, the previous value is kept before the cap below.
			createdNodes = Mathf.CeilToInt(clips.w / (NODE_OFFSET.y)) + 2;
		}
		
		// createdNodes shoule be less than amounts of nodes.
		createdNodes = (createdNodes > amount) ? amount : createdNodes;
	}

	public void updateFriends ()
	{
		friends = GameUtility.GetGamePlayer().getFriends();
		
		// update the drag panel right away
		updateUIDraggablePanel ();
		dragPanel.ResetPosition ();
		
		CreateFriendNodes ();
		
		AmountLabel.text = Text.Get("FRIEND_LIST") + " " + friends.Count + "/" + GameUtility.GetGamePlayer().GetTotalFriendCapacityCap();
	}
	
	public void Sort ()
	{
		sortType = sortType + 1;
		// Steps to the next sort type and wraps back to LAST_LOGIN once the value reaches 6; the
		// switch in CreateFriendNodes has six cases.
		if ((int)sortType >= 6) {
			sortType = SocialPlayerOrderType.LAST_LOGIN;
		}
		CreateFriendNodes ();
	}
	
	private void CreateFriendNodes ()
	{
		// initial
		if (friendNodes == null) {
			friendNodes = new Dictionary <int, GameObject> ();
		}
		
		// Every current row is hidden and parked in NodePool before the slot map is cleared, so
		// the rebuild reuses rows instead of cloning new ones.
		if (friendNodes.Count > 0) {
			foreach (KeyValuePair <int, GameObject> node in friendNodes) {
				node.Value.SetActive (false);
				NodePool.Enqueue(node.Value);
			}
			friendNodes.Clear ();
		}
		
		updateUIDraggablePanel ();
		
		/* SORTING */
		switch (sortType) {
		case SocialPlayerOrderType.LAST_LOGIN:
			friends.Sort (new SortSocialPlayerByLastLogin ());
			SortLabel.text = Text.Get("SORT_BY_LAST_LOGIN");
			break;
		case SocialPlayerOrderType.ELEMENT:
			friends.Sort (new SortSocialPlayerByElement());
			SortLabel.text = Text.Get("SORT_BY_ELEMENT");
			break;
		case SocialPlayerOrderType.RARITY:
			friends.Sort (new SortSocialPlayerByRarity());
			SortLabel.text = Text.Get("SORT_BY_RARITY");
			break;
		case SocialPlayerOrderType.HP:
			friends.Sort (new SortSocialPlayerByHP());
			SortLabel.text = Text.Get("SORT_BY_HP");
			break;
		case SocialPlayerOrderType.ATK:
			friends.Sort (new SortSocialPlayerByAtk());
			SortLabel.text = Text.Get("SORT_BY_ATTACK");
			break;
		case SocialPlayerOrderType.RECOVERY:
			friends.Sort (new SortSocialPlayerByRecovery());
			SortLabel.text = Text.Get("SORT_BY_RECOVERY");
			break;
		}

		// initial create
		int index = 0;
		foreach (SocialPlayer friend in friends) {
			GameObject node = getNode (friend);
			node.transform.localPosition += (index * -NODE_OFFSET);
			friendNodes.Add (index, node);
			index++;
			
			// The check comes after the add, so at most createdNodes rows are built here; the rest
			// of the list is bound later by Update while scrolling.
			if (index >= createdNodes) {
				break;
			}
		}
		
		// The template is hidden once clones exist, but getNode and updateNode still read its
		// parent, position and scale.
		ListItem.SetActive (false);
	}
	
	private GameObject getNode (SocialPlayer friend) {

		GameObject node = (NodePool.Count > 0) ? NodePool.Dequeue() : Instantiate (ListItem) as GameObject;
		node.transform.parent = ListItem.transform.parent;
		node.name = friend.playerKey;
		node.transform.localPosition = ListItem.transform.localPosition;
		node.transform.localScale = ListItem.transform.localScale;
		node.SetActive (true);
		
		node.GetComponent <SocialPlayerListItem> ().SetData (friend);
		
		return node;
	}
	
	private void updateNode (GameObject node, SocialPlayer friend) {
		node.transform.parent = ListItem.transform.parent;
		node.name = friend.playerKey;
		node.transform.localPosition = ListItem.transform.localPosition;
		node.transform.localScale = ListItem.transform.localScale;
		node.SetActive (true);
		
		node.GetComponent <SocialPlayerListItem> ().SetData (friend);
	}
	
	// this function is used for pressing the Friend.
	// When a friend is being clicked, 
	// a friend detail will pop-up with the action.
	private void OnFriendSelected (object[] param)
	{
		SocialPlayer friend = (SocialPlayer)param [0];

		Service.Get<PopupService>().ShowFriendDetailsPopup (friend, (object[] action) => {
					updateFriends ();
			}, false);
	}
}
