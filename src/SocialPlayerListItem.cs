using UnityEngine;
using System.Collections;

using EvbeDor;
using UnityExtensions;

/// <summary>
/// One row of a friend or request list. It raises static events that every listening control
/// receives.
/// </summary>
public class SocialPlayerListItem : MonoBehaviour {
	// variables
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UILabel levelLabel;
	
	[SerializeField]
	private UILabel lastLoginLabel;
	
	[SerializeField]
	private UITexture avatarTexture;
	
	[SerializeField]
	private UIButton rejectButton;
	
	[SerializeField]
	private UIButton acceptButton;

	private SocialPlayer m_SocialPlayer;
	
	// global event to indicate a Social Player List Item is being pressed
	public static GalnovoAction ListItemPressed;
	
	// global event to indicate the Accept Button on a Request is being pressed.
	public static GalnovoAction AcceptButtonPressed;
	
	// global event to indicate the Accept Reject on a Request is being pressed.
	public static GalnovoAction RejectButtonPressed;
	
	// used to detect whether the Social Player List Item is being pressed?
	private bool m_pressed;
	
	// used to detect the how long the Social Player List Item is being pressed?
	private bool m_longPressed;

	// used to detect whether the Social Player List Item is being dragged?
	private bool m_dragged;
	
	// a threshold of long time press?
	private float m_holdTimerThreshold = 0.5f;
	
	// a threshold of drag amount?
	private float m_holdDragThreshold  = 50f;
	
	// X/Y position value of the amount this item has been dragged
	private Vector2 m_dragAmount = Vector2.zero;
	
	// this function is used for attaching Social Player profile
	// to the Social Player List Item.
	public void SetData (SocialPlayer player) {
		// A null player leaves the previous player and labels in place.
		if (player != null) {
			m_SocialPlayer = player;
			
			nameLabel.text = m_SocialPlayer.getDisplayName();
			levelLabel.text = Text.Get("LV") + " " + m_SocialPlayer.playerLevel;
			lastLoginLabel.text = GameUtility.ConvertLongToDateText(m_SocialPlayer.lastLoginTime, true);
			avatarTexture.mainTexture = GameUtility.GetIconThumbnailTextureForUnit(m_SocialPlayer.leaderCard);
		}
	}
	
	public SocialPlayer SocialPlayer {
		get {
			return m_SocialPlayer;
		}
	}
	
	public void AcceptButtonPressedButtonAction () {
		AcceptButtonPressed.InvokeEvent (gameObject, m_SocialPlayer);
	}
	
	public void RejectButtonPressedButtonAction () {
		RejectButtonPressed.InvokeEvent (gameObject, m_SocialPlayer);
	}
	
	/* Handle click/touch */
	public void OnClick () {
		// A click counts as a tap only if the press was neither a long hold nor a drag.
		if (m_longPressed == false && m_dragged == false) {
			if (ListItemPressed != null) {
				ListItemPressed.InvokeEvent (m_SocialPlayer);
			}
		}
	}
	
	/// <summary>
	/// Drag and long-press state are reset only on press down; a hold timer starts on press down.
	/// </summary>
	public void OnPress (bool pressed) {
		if (pressed) {
			m_dragged = false;
			m_dragAmount = Vector2.zero;
			m_longPressed = false;
		}
		m_pressed = pressed;
		if (pressed) {
			this.StartTask (HoldTimer ());
		}
	}
	
	IEnumerator HoldTimer ()
	{
		float startTime = Time.time;
		
		while (m_pressed) {
			// Adds the absolute movement on both axes: 30 right plus 25 down gives 55, which is at
			// least 50, so it counts as a drag.
			if ((m_dragAmount.x + m_dragAmount.y) >= m_holdDragThreshold) {
				m_dragged = true;
			}
			
			float timeElapsed = Time.time - startTime;
			
			// Holding longer than 0.5 s without dragging opens the leader card details. It stops
			// the timer with m_longPressed still set, so the next click is ignored.
			if (timeElapsed > m_holdTimerThreshold && !m_dragged) {
				Debug.Log ("m_longPressed = true;");
				m_longPressed = true;
				
				GameUtility.LaunchUnitDetailDisplay (SocialPlayer.leaderCard, null, true, true);
				
				yield break;
			}
			yield return new WaitForEndOfFrame ();
		}
		
		m_longPressed = false;
		m_dragAmount = Vector2.zero;
	}
	
	// drag
	public void OnDrag (Vector2 delta)
	{
		// Absolute values make back-and-forth movement still add up towards the drag threshold.
		m_dragAmount.x += Mathf.Abs (delta.x);
		m_dragAmount.y += Mathf.Abs (delta.y);
	}
}
