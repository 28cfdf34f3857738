/*
 * Drives the story detail panel for one chapter. Refresh fetches the chapter's story meta, sets
 * the title and body text, lays out the scroll area depending on whether the chapter has rewards,
 * fills up to eight reward slots and sizes the drag collider to the content. Claiming checks the
 * reward and claimed state, grants each reward to the GamePlayer, records the chapter as claimed
 * and shows a popup. Close and claim clicks are wired in Start, and closing is reported through a
 * static event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class StoryDetails : MonoBehaviour {
	/// <summary>
	/// Set by the caller before Refresh. It picks the story meta, the claim record and the text
	/// keys, padded to four digits, so chapter 7 uses "CHAPTER_TITLE_0007".
	/// </summary>
	public int m_chapter;
	private MStory m_storyMeta;
	public GameObject m_closeButton;
	public GameObject m_claimButton;
	public UILabel m_chapterLabel;
	public UILabel m_storyLabel;
	public UILabel m_rewardClaimedLabel;
	[SerializeField]
	private UILabel m_claimButtonLabel;
	public GameObject m_rewardContainer;
	/// <summary>
	/// Needs at least eight entries, each with children named "Icon" and "Label", because
	/// LoadRewardsContainer fills exactly eight slots.
	/// </summary>
	public List<GameObject> m_rewardObjectList;
	
	public BoxCollider m_collider;
	public GameObject m_scrollContentContainer;
	public GameObject m_scrollPanel;
	public GameObject m_scrollPanelBackground;
	public GameObject m_scrollBarBGObject;
	public GameObject m_background;
	
	/// <summary>
	/// Static, so every subscriber hears clicks from any StoryDetails instance.
	/// </summary>
	public static GalnovoAction OnStoryDetailCloseButtonClicked;
	public static GalnovoAction OnStoryDetailClaimRewardsButtonClicked;
	
	void OnEnable () {
		
	}
	
	void OnDisable () {
		
	}
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get (m_closeButton).onClick += OnCloseDetailsButtonClicked;
		UIEventListener.Get (m_claimButton).onClick += OnClaimRewardsButtonClicked;
		m_claimButtonLabel.text = Text.Get("BUTTON_CLAIM");
		m_rewardClaimedLabel.text = Text.Get("INBOX_DETAIL_REWARD_CLAIMED");
	}
	
	/// <summary>
	/// Currency rewards carry a plain number, while unit and evo_mat rewards carry "id:amount"; for
	/// example, ("unit", "12:3") shows unit 12's thumbnail with the label 3.
	/// </summary>
	private void LoadRewardsContainer() {
		List<KeyValuePair<string, string>> rewardList = m_storyMeta.GetRewardList ();
		
		// Slots beyond the reward count are hidden, and rewards past the eighth are not shown.
		for (int count = 0; count < 8; count++) {
			GameObject rewardObj = m_rewardObjectList[count];
			if(count < rewardList.Count){
				rewardObj.SetActive(true);
				
				GameObject iconObject = null;
				foreach (Transform child in rewardObj.transform) {
					if (child.name == "Icon") {
						iconObject = child.gameObject;
						break;
					}
				}
				
				KeyValuePair<string, string> reward = rewardList[count];
				
				int labelNumber = 0;
				Texture sprite = null;
				
				// A key that matches none of these branches leaves the icon texture as it was and
				// sets the label to 0.
				if(reward.Key.Equals("coins", StringComparison.Ordinal)) {
					sprite = Resources.Load<Texture>("Textures/Generic/icon_coin");
					labelNumber = int.Parse(reward.Value);
				}
				else if (reward.Key.Equals("diamonds", StringComparison.Ordinal)) {
					sprite = Resources.Load<Texture>("Textures/Generic/icon_premium");
					labelNumber = int.Parse(reward.Value);
				}
				else if (reward.Key.Equals("unit", StringComparison.Ordinal)) {
					string[] unit = reward.Value.Split(':');
					uint unit_id = uint.Parse(unit[0]);
					// The literal matches GameConstant.TABLE_UNITS. When the meta object is
					// missing, the empty avatar thumbnail is used instead, but the amount is still
					// shown.
					MUnit m = (MUnit)GameUtility.GetMetaManager().GetMetaObject(unit_id, "unit_stats");
					if (m != null){
						sprite = m.GetIconThumbnailTexture();
					}
					else{
						sprite = Resources.Load<Texture>("Textures/UnitThumbNails/avatar_empty");
					}
					labelNumber = int.Parse(unit[1]);
				}
				else if (reward.Key.Equals("social_currency", StringComparison.Ordinal)) {
					sprite = Resources.Load<Texture>("Textures/Generic/icon_social");
					labelNumber = int.Parse(reward.Value);
				}
				else if (reward.Key.Equals("energy", StringComparison.Ordinal)) {
					sprite = Resources.Load<Texture>("Textures/Generic/icon_energy");
					labelNumber = int.Parse(reward.Value);
				}
				else if (reward.Key.Equals("hero_power", StringComparison.Ordinal)) {
					sprite = Resources.Load<Texture>("Textures/Generic/icon_heropower");
					labelNumber = int.Parse(reward.Value);
				}
				else if (reward.Key.Equals("evo_mat", StringComparison.Ordinal)) {
					string[] material = reward.Value.Split(':');
					int mat_id = int.Parse(material[0]);
					// The thumbnail path is the material id itself, so ("evo_mat", "5:2") loads
					// EvolveMatThumbnails/5 and labels it 2.
					sprite = Resources.Load<Texture>("Textures/EvolveMatThumbnails/" + mat_id.ToString());
					labelNumber = int.Parse(material[1]);
				}
				
				if (sprite != null) {
					// When a sprite was found, the slot must have an "Icon" child, or iconObject
					// is still null here.
					iconObject.GetComponent<UITexture>().mainTexture = sprite;
				}
				
				foreach (Transform child in rewardObj.transform) {
					if (child.name == "Label") {
						child.GetComponent<UILabel>().text = labelNumber.ToString();
						break;
					}
				}
			}
			else{
				rewardObj.SetActive(false);
			}
		}
		
		// Shows either the claimed label or the claim button, never both.
		if (GameUtility.GetGamePlayer().HasClaimedMissionLogReward(m_chapter)) {
			m_rewardClaimedLabel.gameObject.SetActive(true);
			m_claimButton.SetActive(false);
		}
		else {
			m_rewardClaimedLabel.gameObject.SetActive(false);
			m_claimButton.SetActive(true);
		}
	}
		
	/// <summary>
	/// Resets and rebuilds the layout from the top each time, so it can be called again for another
	/// chapter. contentYPos tracks where the next block starts, moving downward from 0.
	/// </summary>
	public void Refresh() {	
		
		// The chapter goes through its string form into a uint, so a negative chapter makes
		// uint.Parse throw.
		m_storyMeta = Service.Get<QuestService>().GetStory(uint.Parse (m_chapter.ToString ()));
		m_scrollContentContainer.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		float contentYPos = 0.0f;
	
		m_chapterLabel.text = Text.Get ("CHAPTER_TITLE_" + m_chapter.ToString ("d4"));
		
		if (m_storyMeta.HasRewards()) {
			// With rewards, the visible area is 490 high instead of 560. In both cases the
			// scrollbar background is kept 20 shorter than the clip: 470 and 540.
			m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0.0f, -230.0f, 560.0f, 490.0f);
			m_scrollPanel.transform.localPosition = new Vector3(0.0f, 245.0f, -2.0f);
			m_scrollPanelBackground.transform.localScale = new Vector3(560.0f, 490.0f, 1.0f);
			m_scrollPanelBackground.transform.localPosition = new Vector3(0.0f, 15.0f, 0.0f);
			m_scrollBarBGObject.transform.localScale = new Vector3(15.0f, (470.0f), 1.0f);
			m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268.0f, 250f, -2f);
		} else {
			m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0.0f, -270.0f, 560.0f, 560.0f);
			m_scrollPanel.transform.localPosition = new Vector3(0.0f, 250.0f, -2.0f);
			m_scrollPanelBackground.transform.localScale = new Vector3(560.0f, 560.0f, 1.0f);
			m_scrollPanelBackground.transform.localPosition = new Vector3(0.0f, -20.0f, 0.0f);
			m_scrollBarBGObject.transform.localScale = new Vector3(15.0f, (540.0f), 1.0f);
			m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268.0f, 247f, -2f);
		}
		
		m_background.transform.localScale = new Vector3(600.0f, (655.0f), 1.0f);
		// The scrollbar parent was just set absolutely, so this shift applies once per Refresh
		// rather than piling up. It moves by half the difference between root screen height and
		// designed height; a 1200 root over a 960 design adds 120 to y.
		m_scrollBarBGObject.transform.parent.localPosition += new Vector3(0.0f, (EvbeDorUtilities.RootScreenHeight()-EvbeDorUtilities.designedHeight)*0.5f, 0.0f);

		// set story  description
		m_storyLabel.text = Text.Get("CHAPTER_BODY_" + m_chapter.ToString("d4"));
		m_storyLabel.gameObject.transform.localPosition = new Vector3( m_storyLabel.gameObject.transform.localPosition.x,  contentYPos, -1);
		// Measures the label's parent, not the label alone, and leaves a 20 unit gap before the
		// next block.
		contentYPos -= NGUIMath.CalculateRelativeWidgetBounds(m_storyLabel.gameObject.transform.parent.gameObject.transform).size.y + 20f;

		
		//Rewards Container
		if (m_storyMeta.HasRewards()) {
			m_rewardContainer.SetActive(true);
			m_rewardContainer.transform.localPosition = new Vector3(0.0f, contentYPos, -1.0f);
			
			// The container is filled before it is measured, so the bounds follow the slots just
			// shown or hidden.
			LoadRewardsContainer();
			contentYPos -= NGUIMath.CalculateRelativeWidgetBounds(m_rewardContainer.gameObject.transform).size.y;
			
			if (GameUtility.GetGamePlayer().HasClaimedMissionLogReward(m_chapter)) {
				m_rewardClaimedLabel.gameObject.SetActive(true);
				m_claimButton.SetActive(false);
			}
			else {
				m_rewardClaimedLabel.gameObject.SetActive(false);
				m_claimButton.SetActive(true);
			}
		}
		else {
			// Without rewards, neither the claim button nor the claimed label is shown.
			m_rewardContainer.SetActive(false);
			m_rewardClaimedLabel.gameObject.SetActive(false);
			m_claimButton.SetActive(false);
		}
		
		// Handle collider size
	    // Reset draggable panel position to top.
	    m_scrollContentContainer.GetComponentInParent<UIDraggablePanel>().ResetPosition();
		
		// Measured only after every block has been placed and the panel reset, so the collider
		// matches the final content.
		float scrollContentHeight = NGUIMath.CalculateRelativeWidgetBounds(m_scrollContentContainer.gameObject.transform).size.y;
		
		Debug.Log(scrollContentHeight.ToString());
		
		m_collider.size = new Vector3(m_collider.size.x, scrollContentHeight, 0.0f);
		// Centering at minus half the height makes the collider run from the top at 0 down to the
		// content's bottom; content 800 high gives a center of -400.
		m_collider.center = new Vector3(0.0f, scrollContentHeight*-0.5f, m_collider.center.z);
		
		// Extended last, once the layout and collider are final.
		m_scrollPanel.GetComponent<ClippingPanelExtender>().ExtendClippingPanel();	    
	}
	
	void OnCloseDetailsButtonClicked(GameObject param) {
		Debug.Log("DEBUG_STORY: Close Details Button has been pressed");
		OnStoryDetailCloseButtonClicked.InvokeEvent();
	}
	
	/// <summary>
	/// No rewards and an already-claimed chapter each show a failure popup; only otherwise is
	/// anything granted.
	/// </summary>
	void OnClaimRewardsButtonClicked(GameObject param) {
		Debug.Log("DEBUG_STORY: Claim Rewards Button has been pressed");
		if (!m_storyMeta.HasRewards()) {
			Service.Get<PopupService>().ShowGeneralPopup (
                Text.Get("POPUP_MISSION_LOG_CLAIM_FAILURE_TITLE"),
                Text.Get("POPUP_MISSION_LOG_CLAIM_FAILURE_MESSAGE_NO_REWARD"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) =>{
					Service.Get<PopupService>().CloseTopestPopup();
				},
                string.Empty,
                null);
		}
		
		else if (GameUtility.GetGamePlayer().HasClaimedMissionLogReward(m_chapter)) {
			Service.Get<PopupService>().ShowGeneralPopup (
                Text.Get("POPUP_MISSION_LOG_CLAIM_FAILURE_TITLE"),
                Text.Get("POPUP_MISSION_LOG_CLAIM_FAILURE_MESSAGE_CLAIMED"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) =>{
					Service.Get<PopupService>().CloseTopestPopup();
				},
                string.Empty,
                null);
		}
		
		else {
			// Rewards are granted first, then the HUD is refreshed so it shows the new totals,
			// then the button is swapped for the claimed label.
			ClaimStoryReward();
			Service.Get<HUDService>().RefreshHUD();
			m_claimButton.SetActive(false);
			m_rewardClaimedLabel.gameObject.SetActive(true);
			GameUtility.GetGamePlayer().SetMissionLogClaimed(m_chapter);
			
			Service.Get<PopupService>().ShowGeneralPopup (
                Text.Get("POPUP_COLLECTED_REWARD_TITLE"),
                Text.Get("POPUP_COLLECTED_REWARD_DESCRIPTION"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) =>{
					Service.Get<PopupService>().CloseTopestPopup();
				},
                string.Empty,
                null);
		}
	}
	
	/// <summary>
	/// Marks the chapter claimed before granting, then applies each reward by its key, ignoring
	/// unknown keys. Only diamonds, coins and social currency are reported to analytics.
	/// </summary>
	void ClaimStoryReward() {
		GameUtility.GetGamePlayer().SetMissionLogClaimed(m_chapter);
		
		List<KeyValuePair<string, string>> rewardList = m_storyMeta.GetRewardList ();
		
		GamePlayer player = GameUtility.GetGamePlayer();
		
		foreach (KeyValuePair<string, string> reward in rewardList) {
			if (reward.Key.Equals("diamonds", StringComparison.Ordinal)) {
				player.AddPremiumCurrency(int.Parse(reward.Value));
				AnalyticsManager.trackResourceEarning(TrackingConstants.EARN_EVENT.MISSION_LOG,TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY,int.Parse(reward.Value));
			}
			else if (reward.Key.Equals("hero_power", StringComparison.Ordinal)) {
				player.AddHeroPower(int.Parse(reward.Value));
			}
			else if (reward.Key.Equals("energy", StringComparison.Ordinal)) {
				player.AddEnergy(int.Parse(reward.Value));
			}
			else if (reward.Key.Equals("coins", StringComparison.Ordinal)) {
				player.AddCoins(uint.Parse(reward.Value));
				AnalyticsManager.trackResourceEarning(TrackingConstants.EARN_EVENT.MISSION_LOG,TrackingConstants.RESOURCE_TYPE.GOLD,int.Parse(reward.Value));
			}
			else if (reward.Key.Equals("social_currency", StringComparison.Ordinal)) {
				player.AddSocialCurrency(int.Parse(reward.Value));
				AnalyticsManager.trackResourceEarning(TrackingConstants.EARN_EVENT.MISSION_LOG,TrackingConstants.RESOURCE_TYPE.SOCIAL_POINTS,int.Parse(reward.Value));
			}
			else if (reward.Key.Equals("unit", StringComparison.Ordinal)) {
				string[] unit = reward.Value.Split(':');
				uint unit_id = uint.Parse(unit[0]);
				int amount = int.Parse(unit[1]);
				// The unit is marked as possessed once and then added amount times, so ("unit",
				// "12:0") only sets knowledge.
				player.SetPlayerUnitKnowledge(unit_id, UnitKnowledgeType.Possess);
				for (int i = 0; i < amount; i++) {
					player.AddUnit(unit_id);
				}
			}
			else if (reward.Key.Equals("evo_mat", StringComparison.Ordinal)) {
				string[] material = reward.Value.Split(':');
				uint mat_id = uint.Parse(material[0]);
				int amount = int.Parse(material[1]);
				player.AddEvolutionItem(mat_id, amount);
			}
		}
		// Flags the player as changed after all rewards are applied.
		player.IsDirty = true;
	}
}
