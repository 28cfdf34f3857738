/*
 * Runs the animated reveal of the units won from a gacha draw, one unit at a time, using NGUI
 * input and coroutines. Init loads the unit list and shows the animation panel. Dragging down far
 * enough and releasing swings the cat hand and starts StartMainSequence, which tints the daruma
 * sprites by rarity and opens the door while ShowUnitPanel swaps in the unit's prefab. Each later
 * release on the unit panel moves to the next unit through ResetMainSequence, until
 * EndAllAnimationSequence closes the popup and fires the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaAnimationHandler : MonoBehaviour
{
	[SerializeField]
	private GachaType m_gachaType;
	[SerializeField]
	private List<Unit> m_unitList;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private GameObject m_animationPanel;
	[SerializeField]
	private GameObject m_unitPanel;
	[SerializeField]
	private GameObject m_unitInfoDisplay;
	[SerializeField]
	private GameObject m_rarityObject;
	[SerializeField]
	private UILabel m_rarityLabel;
	[SerializeField]
	private UILabel m_rarityLabelEffects;
	[SerializeField]
	private GameObject m_catHand;
	[SerializeField]
	private GameObject m_arrow;
	[SerializeField]
	private UISprite m_darumaSprite1;
	[SerializeField]
	private UISprite m_darumaSprite2;
	[SerializeField]
	private GameObject[] m_effectsList;

	private GalnovoAction m_onAnimationFinishedCallback;
	/// <summary>
	/// Vertical drag distance in touch pixels that maps onto a full 180-degree swing of the cat
	/// hand; a release needs 60% of it (180 px) to trigger the draw.
	/// </summary>
	private float m_dragLimit = 300f;
	private float m_initialTouchY;
	private float m_currentY;
	/// <summary>
	/// While true, OnPress and OnDrag ignore the animation panel, so a sequence cannot be restarted
	/// mid-play.
	/// </summary>
	private bool m_isAnimationPlaying;
	private int m_totalCards;
	/// <summary>
	/// Index into m_unitList of the unit being revealed; OnPress advances it and ends the sequence
	/// once it reaches the list count.
	/// </summary>
	private int m_currentUnitIndex = 0;

	void Start()
	{
		// Hides the top HUD for this object's lifetime; OnDestroy shows it again.
		EvbeDor.Service.Get<HUDService>().GetHandler().ShowTopHUD(false);
	}

	/// <summary>
	/// Must run before any input, because OnPress, OnDrag and StartMainSequence all read the list
	/// and panels set here; an empty list would fail at the first index lookup in
	/// StartMainSequence.
	/// </summary>
	public void Init(GachaType type, List<Unit> unitList, GalnovoAction onAnimationFinishedCallback = null)
	{
		m_gachaType = type;
		m_unitList = unitList;
		m_onAnimationFinishedCallback = onAnimationFinishedCallback;
		m_totalCards = unitList.Count;
		m_animationPanel.SetActive(true);
		m_unitPanel.SetActive(false);

		m_animation.TryPlayClip("0_reset"); 
	}

	private IEnumerator StartCatHandSequence()
	{
		m_isAnimationPlaying = true;
		m_arrow.SetActive(false);
		// The wait scales with how far the hand still has to turn: 90 degrees away from the target
		// gives 90 / 180 * 2.5 = 1.25 seconds, even though the tween itself lasts 0.5 seconds.
		float currentHandRotation = Quaternion.Angle(m_catHand.transform.localRotation, Quaternion.Euler(new Vector3(0, 180, 0)));
		float duration = (currentHandRotation / 180) * 2.5f;

		var tween = TweenRotation.Begin(m_catHand, 0.5f, Quaternion.Euler(new Vector3(0, 180, 0)));
		tween.method = UITweener.Method.BounceIn;
		yield return new WaitForSeconds(duration);

		AnalyticsManager.trackFirstTimeUserGachaExperience(ENUM_USER_GACHA_EXPERIENCE.FIRST_PART, "lucky_cat_arm_pulled");

		StartCoroutine("StartMainSequence");
	}

	private IEnumerator ResetMainSequence()
	{
		m_animationPanel.SetActive(true);
		m_isAnimationPlaying = true;

		// Replays the reset clip and polls every 0.1 s until it stops, so the door is closed again
		// before the next unit's sequence starts.
		m_animation.TryPlayClip("0_reset");

		while (m_animation.IsPlaying("0_reset"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine("StartMainSequence");
	}

	private void StartMainSequenceFunction(UITweener tween)
	{
		StartCoroutine("StartMainSequence");
	}

	private IEnumerator StartMainSequence()
	{
		m_isAnimationPlaying = true;
		m_animationPanel.SetActive(true);

		// Rarity tiers 1 to 5 each pick a daruma sprite and label colour; any other tier falls
		// back to the tier-1 look.
		int rarity = m_unitList[m_currentUnitIndex].getMetaUnit().RarityTier;

		if (rarity == 1)
		{
			m_darumaSprite1.spriteName = "daruma_red";
            m_darumaSprite2.spriteName = "daruma_red";

			m_rarityLabel.color = new Color32(255, 62, 58, 255);
		}
		else if (rarity == 2)
		{
			m_darumaSprite1.spriteName = "daruma_red";
            m_darumaSprite2.spriteName = "daruma_red";

			m_rarityLabel.color = new Color32(255, 105, 0, 255);
		}
		else if (rarity == 3)
		{
			m_darumaSprite1.spriteName = "daruma_silver";
			m_darumaSprite2.spriteName = "daruma_silver";

			m_rarityLabel.color = new Color32(255, 255, 255, 255);
		}
		else if (rarity == 4)
		{
			m_darumaSprite1.spriteName = "daruma_gold";
			m_darumaSprite2.spriteName = "daruma_gold";

			m_rarityLabel.color = new Color32(255, 230, 0, 255);
		}
		else if (rarity == 5)
		{
			m_darumaSprite1.spriteName = "daruma_rainbow";
			m_darumaSprite2.spriteName = "daruma_rainbow";
			
			m_rarityLabel.color = new Color32(255, 255, 255, 255);
		}
        else
        {
            m_darumaSprite1.spriteName = "daruma_red";
            m_darumaSprite2.spriteName = "daruma_red";
            m_rarityLabel.color = new Color32(255, 62, 58, 255);
        }

		// The door-open clip and the unit panel wait for this clip to finish, checked every 0.1 s.
		m_animation.TryPlayClip("2_flashing_door");

		while (m_animation.IsPlaying("2_flashing_door"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Started by name, so it runs alongside the door-open clip below rather than after it; its
		// own 3.5 s of waits line the unit up with the open door.
		StartCoroutine("ShowUnitPanel", m_unitList[m_currentUnitIndex]);

		m_animation.TryPlayClip("3_door_open");
		EvbeDor.Service.Get<SoundService>().Play("SFX_Open_Door_Gatcha", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
		// Only the two door effects whose object names match are turned on here; the rarity
		// effects wait for ShowUnitPanel.
		foreach (var item in m_effectsList)
		{
			if (item.name == "FX_dooropen")
			{
				item.SetActive(true);
			}
			else if (item.name == "FX_gacha_review")
			{
				item.SetActive(true);
			}
		}
	}

	private IEnumerator ShowUnitPanel(Unit unit)
	{
		yield return new WaitForSeconds(2f);

		if (m_gachaType == GachaType.GachaTypePremium)
		{
			EvbeDor.Service.Get<SoundService>().Play("SFX_Gift_Prism", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
		}
		else
		{
			EvbeDor.Service.Get<SoundService>().Play("SFX_Gift_Social", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
		}

		yield return new WaitForSeconds(1.5f);

		int rarity = unit.getMetaUnit().RarityTier;

		foreach (var item in m_effectsList)
		{
			// Turns on only the effect whose name ends in the unit's rarity tier, so a tier
			// outside 1 to 5 shows no rarity effect.
			if (item.name == "FX_showing1" && rarity == 1)
			{
				item.SetActive(true);
			}
			else if (item.name == "FX_showing2" && rarity == 2)
			{
				item.SetActive(true);
			}
			else if (item.name == "FX_showing3" && rarity == 3)
			{
				item.SetActive(true);
			}
			else if (item.name == "FX_showing4" && rarity == 4)
			{
				item.SetActive(true);
			}
			else if (item.name == "FX_showing5" && rarity == 5)
			{
				item.SetActive(true);
			}
		}
		m_animationPanel.SetActive(false);


		// if there is an existing unit prefab in Unit Panel, delete that
		foreach (Transform child in m_unitPanel.transform)
		{
			// The children named text and InfoDisplay are part of the panel itself and are kept;
			// every other child is a unit prefab left from a previous reveal.
			if(child.name != "text" && child.name != "InfoDisplay")
				Destroy(child.gameObject);
		}

		// Add prefab from unit
		MUnit unitMeta = unit.getMetaUnit();
		GameObject unitObject = unitMeta.GetFullUnitPrefab();
		if (unitObject != null)
		{
			// The prefab returned by the metadata is cloned under the panel; a null prefab leaves
			// the panel with only its labels.
			unitObject = NGUITools.AddChild(m_unitPanel, unitObject);
			unitObject.transform.localPosition += new Vector3(0f, -180.0f, 0f);
			// Copies this handler's layer onto the whole clone so the camera that draws this UI
			// also draws the unit.
			GameUtility.SetLayerRecursively(unitObject, (BH6Constants.GameLayer)this.gameObject.layer);
		}
		GameUtility.OnEnableAllFx();

		m_rarityLabel.text = Text.Get("GACHA_RARITY_" + unitMeta.RarityTier.ToString());
		m_rarityLabelEffects.text = Text.Get("GACHA_RARITY_" + unitMeta.RarityTier.ToString());
		m_unitInfoDisplay.GetComponent<GachaAnimationUnitInfoDisplay>().Init(unit);
		m_rarityObject.SetActive(true);
		m_unitPanel.SetActive(true);

		if (!EvbeDor.Service.Get<TutorialService>().HasCompleteGachaTutorial())
		{
			EvbeDor.Service.Get<TutorialService>().ForwardProgress();
			EvbeDor.Service.Get<TutorialService>().HideDialogue(false, false);
		}

		// The info display is filled by Init above but left hidden.
		m_unitInfoDisplay.SetActive(false);

		yield return null;
	}

	private void HideUnitPanel()
	{
		// turn off fx
		foreach (var item in m_effectsList)
		{
			item.SetActive(false);
		}
		GameUtility.DisableAllFx();

		m_rarityObject.SetActive(false);
		m_unitPanel.SetActive(false);


		// if there is an existing unit prefab in Unit Panel, delete that
		foreach (Transform child in m_unitPanel.transform)
		{
			// The same cleanup as in ShowUnitPanel, so no old unit stays under the panel between
			// reveals.
			if(child.name != "text" && child.name != "InfoDisplay")
				Destroy(child.gameObject);
		}
	}

	private void EndAllAnimationSequence()
	{
		GameUtility.UnloadOtherPrefabs();

		EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);

		if (m_onAnimationFinishedCallback != null)
		{
			List<Unit> cards = new List<Unit>();
			// The callback receives the unit only for a single-card draw; for any other count it
			// gets an empty list.
			if (m_totalCards == 1)
			{
				cards.Add(m_unitList[0]);
            }
			m_onAnimationFinishedCallback.InvokeEvent(cards);
		}
	}

	void OnDestroy()
	{
		EvbeDor.Service.Get<HUDService>().GetHandler().ShowTopHUD(true);
	}

	void OnPress(bool pressed)
	{
		// Input has two modes: on the animation panel a press and release is the pull gesture, and
		// on the unit panel a release moves to the next unit.
		if (m_animationPanel.activeSelf == true)
		{
			if (m_isAnimationPlaying)
				return;

			if (pressed)
			{        
				m_initialTouchY = m_currentY = UICamera.currentTouch.pos.y;
				EvbeDor.Service.Get<SoundService>().Play("SFX_Pull_Gatcha", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
			}
			else
			{
				// Release after pulling the touch down at least 180 px (0.6 × 300) starts the
				// draw; a shorter pull only tweens the hand back.
				if ((m_initialTouchY - UICamera.currentTouch.pos.y) >= m_dragLimit * 0.6f)
				{
					StartCoroutine("StartCatHandSequence");				
				}
				else
				{
					float currentHandRotation = m_catHand.transform.localRotation.x;
					float duration = (currentHandRotation / 180) * 2.5f;
					var tween = TweenRotation.Begin(m_catHand, 0.5f, Quaternion.Euler(new Vector3(0, 180, 0)));
					tween.method = UITweener.Method.EaseIn;
				}
			}
		}
		else if(m_unitPanel.activeSelf == true)
		{
			if(!pressed)
			{
				m_currentUnitIndex++;
				// After the last unit the whole sequence ends; otherwise the panel is cleared and
				// the door reset before the next reveal.
				if(m_currentUnitIndex >= m_unitList.Count)
				{
					EndAllAnimationSequence();
				}
				else
                {
                    HideUnitPanel();
					StartCoroutine("ResetMainSequence");
				}
			}

			// Runs on both press and release while the gacha tutorial is not yet complete.
			if (!EvbeDor.Service.Get<TutorialService>().HasCompleteGachaTutorial())
			{
				EvbeDor.Service.Get<TutorialService>().HideDialogue(true, false);
			}
		}
	}

	void OnDrag (Vector2 delta) {

		// Dragging has no effect while a sequence plays or a unit is on show.
		if (m_isAnimationPlaying || m_unitPanel.activeSelf == true) return;

		m_currentY = UICamera.currentTouch.pos.y;

        float totalDiff = m_initialTouchY - m_currentY;
		Debug.Log("DIFF: " + totalDiff);
		// Only downward drags within the limit rotate the hand: a 150 px pull gives 150 / 300 ×
		// 180 = 90 degrees about the x axis.
		if (totalDiff >= 0 && totalDiff <= m_dragLimit)
		{
			float currentRotation = (totalDiff / m_dragLimit) * 180f;
			m_catHand.transform.localRotation = Quaternion.Euler(new Vector3(currentRotation, 180, 0));
		}

	}
}
