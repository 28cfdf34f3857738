/*
 * Drives the unit screen's panels and buttons. Awake caches the HUD and tutorial services and
 * opens the unit management layer. ViewAllBots, EvolveDisplay and EnhanceDisplay each hide the
 * squad frame, turn on layer 0, raise ACTIVATE_SCREEN with index 0, 1 or 2, and play a transition
 * clip. Back closes every layer, reopens layer 0 and raises BACK_TO_ALL. During the tutorial,
 * TutorialMode gates the five buttons. The tutorial coroutines load a unit thumbnail behind a
 * polling popup before they show a reward popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;

// handles all panel switching and button enabling for the unit screen
public class PanelControl : MonoBehaviour {
	
	#region serialized members
	/// <summary>
	/// UnitManagement indexes entries 0 to 6, so at least seven are needed. Index 6 is the unit
	/// management layer and index 0 is shared by the list screens. CloseAll deactivates every
	/// entry.
	/// </summary>
	[SerializeField]GameObject[] m_Layers;
	[SerializeField]UITexture m_bg;
	[SerializeField]Camera m_camera;
	[SerializeField]Animation m_animation;

	/// <summary>
	/// TutorialMode reads indices 0 to 4, and its switch lists which index unlocks at which step.
	/// </summary>
	[SerializeField]UIButton[] m_buttonObj;

	[SerializeField]UnitDynamicListHandler m_handler;
	#endregion

	/// <summary>
	/// Raised with no arguments at the end of Back. Both events are null-checked before they are
	/// raised, so having no subscriber is fine.
	/// </summary>
	public static GalnovoAction BACK_TO_ALL;
	/// <summary>
	/// The argument is a screen index: 0 from ViewAllBots, 1 from EvolveDisplay, 2 from
	/// EnhanceDisplay, or m_screen from SetActiveOverview.
	/// </summary>
	public static GalnovoAction ACTIVATE_SCREEN;
	
	/// <summary>
	/// Screen index that SetActiveOverview sends again through ACTIVATE_SCREEN; this class only
	/// reads it.
	/// </summary>
	int m_screen;

	HUDService m_service;
	TutorialService m_tutorial;

	/// <summary>
	/// The subscribe in OnEnable and the unsubscribe in OnDisable form a pair. A disabled panel
	/// then ignores TO_LEVEL_UP, and the static event holds no delegate to a destroyed panel.
	/// </summary>
	void OnEnable() {
		UnitEvolve.TO_LEVEL_UP += ToLevelUp;
	}
	
	void OnDisable() {
		UnitEvolve.TO_LEVEL_UP -= ToLevelUp;
	}

	// Use this for initialization
	void Awake() {

        AnalyticsManager.trackViewCount("TEAM_PAGE");

		// The services must be cached before UnitManagement runs, because it calls
		// m_service.ShowSquadFrame.
		m_service = Service.Get<HUDService>();
		m_service.SetHUDTitle( Text.Get("HUD_TEAM"));

		m_tutorial = Service.Get<TutorialService>();

		UnitManagement();

		if(m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP) { 
			AnalyticsManager.trackFirstTimeUserTeamExperience(1, "enter_team_tab");
		}
	}
	
	void Start() {
		// overlay the camera on top of hud
		m_camera.depth = 4;
	}
	
	void CloseAll() {
		foreach(GameObject layer in m_Layers) {
			layer.SetActive(false);
		}
	}
	
	#region buttons functions
	/// <summary>
	/// Greys the "Background" sprite and the "Label" label when disabling and whitens them when
	/// enabling; a missing child is skipped. showNotifier can only turn the "!" child on, so a
	/// notifier shown earlier stays visible after later calls without the flag.
	/// </summary>
	void SetButtonEnable(UIButton btn, bool value, bool showNotifier = false)
	{
		btn.SetButtonEnable(value);
        if (!value)
        {
            Transform t = btn.transform.Find("Background");
            if (t != null)
            {
                t.GetComponent<UISprite>().color = Color.grey;
            }

            t = btn.transform.Find("Label");
            if (t != null)
            {
                t.GetComponent<UILabel>().color = Color.grey;
            }
        }
        else
        {
            Transform t = btn.transform.Find("Background");
            if (t != null)
            {
                t.GetComponent<UISprite>().color = Color.white;
            }

            t = btn.transform.Find("Label");
            if (t != null)
            {
                t.GetComponent<UILabel>().color = Color.white;
            }
        }

        if (showNotifier)
        {
            Transform t = btn.transform.FindChild("!");
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
        }
	}
	#endregion

	void TutorialMode() {

		// Relies on the enum order. Every step up to EVOLVE locks all five buttons and then
		// unlocks only what that step allows. Later steps unlock all five, so m_buttonObj needs at
		// least five entries.
		if(m_tutorial.CurrentTutorialStep <= TutorialService.TUTORIALSTEP.EVOLVE) {
			// Example at LEVELUP: all five are greyed, then index 3 and index 0 are enabled, and
			// index 1 is enabled with its notifier, so indices 2 and 4 stay grey.
			for(int i = 0; i < 5; ++i) {
				SetButtonEnable(m_buttonObj[i], false);
			}

			// shows all bots
			SetButtonEnable(m_buttonObj[3], true);

			switch(m_tutorial.CurrentTutorialStep ) {
			case TutorialService.TUTORIALSTEP.SQUADSETUP :
				// set squad setup active
				SetButtonEnable(m_buttonObj[0], true, true);
				break;
			case TutorialService.TUTORIALSTEP.SQUADSETUP_COMPLETE :
				// set squad setup active
				SetButtonEnable(m_buttonObj[0], true);
				break;
			case TutorialService.TUTORIALSTEP.LEVELUP :
				SetButtonEnable(m_buttonObj[0], true);
				SetButtonEnable(m_buttonObj[1], true, true);
				break;
            case TutorialService.TUTORIALSTEP.LEVELUP_COMPLETE:
                SetButtonEnable(m_buttonObj[0], true);
                SetButtonEnable(m_buttonObj[1], true);
                break;
            case TutorialService.TUTORIALSTEP.EVOLVE:
                SetButtonEnable(m_buttonObj[0], true);
                SetButtonEnable(m_buttonObj[1], true);
                SetButtonEnable(m_buttonObj[2], true, true);
                break;
			}
		} else {
			for(int i = 0; i < 5; ++i) {
				SetButtonEnable(m_buttonObj[i], true);
			}
		}
	}

	/// <summary>
	/// Ignores the event data and runs the same path as selecting level up.
	/// </summary>
	void ToLevelUp(params object[] data) {
		EnhanceDisplay();
	}
	
	void Back() {
		CloseAll();
		m_Layers[0].SetActive(true);
		Service.Get<HUDService>().OpenHUD(true, HUDService.HUDType.Both);
		// Only the alpha changes; the background's RGB is kept, and the alpha is set to half.
		if(m_bg != null )	{
			Color c = m_bg.color;
			c.a = 0.5f;
			m_bg.color = c;
		}
		if(BACK_TO_ALL != null) {
			BACK_TO_ALL();
		}
	}

	/// <summary>
	/// Unlike the other screen methods, this one leaves the layers alone and raises no
	/// ACTIVATE_SCREEN.
	/// </summary>
	void EvolveMaterialList() {

        AnalyticsManager.trackViewCount("PARTS_PAGE");

        m_service.ShowSquadFrame(false);
		m_animation.TryPlayClip("Transition_EvolveMaterialList");


	}
	
	void EvolveDisplay() {
        AnalyticsManager.trackViewCount("EVOLVE_PAGE");

        m_service.ShowSquadFrame(false);
		
		m_Layers[0].SetActive(true);
		
		if(ACTIVATE_SCREEN != null) {
			ACTIVATE_SCREEN(1);
		}
        // The coroutine waits for the transition before it places the tutorial arrow. The
        // analytics call below runs right away, not after the animation.
        this.StartTask(_EvolveDisplay());
		
		if(m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.EVOLVE) {
			AnalyticsManager.trackFirstTimeUserTeamExperience(12, "evolve_selected");
		}
	}

    // integrated into evolve animation transition
    IEnumerator _EvolveDisplay()
    {
        // Blocks until the clip ends, so the arrow is positioned against the layout after the
        // transition.
        yield return m_animation.PlayAnimationToEnd("Transition_AllBots", true, this);
        if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.EVOLVE)
        {
            if (m_handler != null)
            {
                m_handler.SetTutorialArrowPosition();
            }
            Service.Get<PopupService>().ShowHiroPrompt(false);
        }
    }
	
	void EnhanceDisplay() {

        AnalyticsManager.trackViewCount("LEVEL_UP_PAGE");

        // if FST navitgated back, check if animation was completed
        if (m_tutorial.AddXpUnits())
        {
            this.StartTask(_EnhanceDisplay());
        }
        else
        {
            m_service.ShowSquadFrame(false);
		
		    m_Layers[0].SetActive(true);
		
            if (ACTIVATE_SCREEN != null)
            {
                ACTIVATE_SCREEN(2);
            }
		    m_animation.TryPlayClip("Transition_AllBots");
        }

		if(m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP) {
			AnalyticsManager.trackFirstTimeUserTeamExperience(7, "level_up_activated");
		}
	}

    /// <summary>
    /// The order matters: show polling, load the ExpUnit thumbnail only if it is missing, hide
    /// polling, then wait one frame. Next it opens layer 0, raises ACTIVATE_SCREEN(2) and plays the
    /// transition to its end. Only then does it place the arrow and show the one-reward popup,
    /// whose OK button hides the Hiro prompt.
    /// </summary>
    IEnumerator _EnhanceDisplay()
    {
        Service.Get<PopupService>().ShowPolling(string.Empty);
        UnitAssetService unit_loader = Service.Get<UnitAssetService>();

        if (!unit_loader.isUnitLoaded(m_tutorial.ExpUnit, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB))
        {
            // UntilDone holds this coroutine until loading finishes, so the thumbnail exists
            // before the reward popup builds its Unit.
            yield return this.StartTask(unit_loader.loadSingleUnitFlow(m_tutorial.ExpUnit, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB)).UntilDone;
        }
        Service.Get<PopupService>().HidePolling();

        yield return null;
        m_service.ShowSquadFrame(false);

        m_Layers[0].SetActive(true);

        if (ACTIVATE_SCREEN != null)
        {
            ACTIVATE_SCREEN(2);
        }

        yield return m_animation.PlayAnimationToEnd("Transition_AllBots", true, this);
        if (m_handler != null)
        {
            m_handler.SetTutorialArrowPosition();
        }
        CustomReward[] rewards = new CustomReward[1];
        rewards[0] = new CustomReward(6, new Unit(m_tutorial.ExpUnit));

        Service.Get<PopupService>().ShowGeneralPopupReward(Text.Get("POPUP_REWARD_TITLE"), Text.Get("POPUP_REWARD_DESC"),
            rewards, Text.Get("BUTTON_OK"), delegate(object[] action)
            {
                Service.Get<PopupService>().ShowHiroPrompt(false);
            });
    }
	
	void ViewAllBots() {
        AnalyticsManager.trackViewCount("BOTS_PAGE");

        m_service.ShowSquadFrame(false);
		
		m_Layers[0].SetActive(true);
		if(ACTIVATE_SCREEN != null) {
			ACTIVATE_SCREEN(0);
		}
		m_animation.TryPlayClip("Transition_AllBots");
	}

	// "back" button might have to do more stuff
	public void UnitManagement( bool withBackgroundTransition = true) {
		for(int i = 0; i < 7; ++i) {
			if(m_Layers[i] != null) {
				m_Layers[i].SetActive(false);
			}
		}

		m_Layers[6].SetActive(true);

        m_service.ShowSquadFrame(true);
		
		if(withBackgroundTransition) 
			{m_animation.TryPlayClip("Transition");}
		else{
			m_animation.TryPlayClip("Transition_StaticBackground");
		}
	}

	/// <summary>
	/// Uses activeSelf, so this returns true whenever layer 6 itself is switched on, even under an
	/// inactive parent.
	/// </summary>
	public bool IsUnitManagmentActive () {
		return m_Layers[6].activeSelf;	
	}

	// acttivate team setup editing screen
	void TeamSetup() {
        AnalyticsManager.trackViewCount("EDIT_TEAM_PAGE");

        Service.Get<PopupService>().ShowSquadEdit(false );

		// The tutorial branch starts the reward coroutine and logs analytics only on the
		// SQUADSETUP step; on every other step only the squad edit popup opens.
		if( Service.Get<TutorialService>().CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP) {
			this.StartTask(TeamSetupTutorial());
			AnalyticsManager.trackFirstTimeUserTeamExperience(2, "edit_team_selected");
		}
	}

	// reward of a new unit
	IEnumerator TeamSetupTutorial() {

        uint rewardUnitID = 7u;
        Service.Get<PopupService>().ShowPolling(string.Empty);
        UnitAssetService unit_loader = Service.Get<UnitAssetService>();

        if (!unit_loader.isUnitLoaded(rewardUnitID, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB))
        {
            yield return this.StartTask(unit_loader.loadSingleUnitFlow(rewardUnitID, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB)).UntilDone;
        }
        Service.Get<PopupService>().HidePolling();

        yield return null;
        CustomReward[] rewards = new CustomReward[1];
        rewards[0] = new CustomReward(6, new Unit(rewardUnitID));

        Service.Get<PopupService>().ShowGeneralPopupReward(Text.Get("POPUP_REWARD_TITLE"), Text.Get("POPUP_REWARD_DESC"),
            rewards, Text.Get("BUTTON_OK"), delegate(object[] action) {
            Service.Get<PopupService>().ShowHiroPrompt(false);
            AnalyticsManager.trackFirstTimeUserTeamExperience(3, "confirmed_pipebot_received");
        });
	}

	/// <summary>
	/// Sends the stored screen index again to ACTIVATE_SCREEN subscribers.
	/// </summary>
	public void SetActiveOverview() {
        D.Warn("**********************SETACTIVEOVERVIEW*********************" ); 
		if(ACTIVATE_SCREEN != null) {
			ACTIVATE_SCREEN(m_screen);
		}
	}

}
