/*
 * Runs the bottom tab bar of the HUD. On Awake it puts the texture from the "g2" asset group onto
 * the atlas, registers itself with HUDService and highlights the Quest button. While enabled it
 * listens for SingleHUDButton clicks and for HUDService.UPDATETAB. A click first passes a chain of
 * gates (handler refusal, polling popup, HUD lock, tutorial and DLC checks). A per-tab switch then
 * does one of two things: if the pressed tab is already current, it backs out of nested screens;
 * otherwise it records the tab in hudHandler.m_current_tab, closes popups, opens that tab's screen
 * and moves the highlight. hudHandler.m_current_tab is the shared state that decides between those
 * paths, and SetHUDButtonSelected keeps the button highlight in step with it.
 */
using UnityEngine;
using EvbeDor;
using UnityExtensions;

public class BottomHUDButton : MonoBehaviour
{
    /// <summary>
    /// Static event raised at the end of a successful switch to the Quest tab, after the tab state
    /// and highlight are updated.
    /// </summary>
    public static GalnovoAction QuestButtonPressed = null;
    // Use this for initialization
    void Awake()
    {
        GlobalAssetService assetService = EvbeDor.Service.Get<GlobalAssetService>();
        // The asset arrives as a plain Object and is cast to Texture below, so anything stored
        // under this key must be a Texture.
        Object texture = assetService.getAsset("g2", "t");

        if (texture != null && m_hud_atlas != null)
        {
            m_hud_atlas.spriteMaterial.mainTexture = (Texture)texture;
        }

        // The group is cleared once the texture has been read, whether or not it was found or the
        // atlas was set.
        assetService.Clear("g2");

        // Hands this component to HUDService so the service can drive the bar, for example through
        // ChangeTab or ToEnableBottomButtons.
        EvbeDor.Service.Get<HUDService>().InitBottomHandler(this);

		// The Quest button starts highlighted before any click has set a tab.
		SetQuestHighlighted();

    }

    void Start()
    {
        // Labels are localised in Start, after Awake has already registered the bar and set the
        // highlight.
        m_hud0.text = Text.Get("HUD_FIGHT");
        m_hud1.text = Text.Get("HUD_TEAM");
        m_hud2.text = Text.Get("HUD_SHOP");
        m_hud3.text = Text.Get("HUD_BUILD");
        m_hud4.text = Text.Get("HUD_SOCIAL");
        m_hud5.text = Text.Get("HUD_INFO");
    }

    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable, so a disabled bar ignores
        // clicks and tab updates.
        HUDService.UPDATETAB += BackToQuest;
		SingleHUDButton.m_onClickCallback += onButtonHUDPressed;
    }

    void OnDisable()
    {
        HUDService.UPDATETAB -= BackToQuest;
		SingleHUDButton.m_onClickCallback -= onButtonHUDPressed;
    }

    /// <summary>
    /// Sets the tab and highlight only; unlike a click, it opens no popup, closes nothing and sends
    /// no analytics.
    /// </summary>
    public void ChangeTab(HUDHandler.HUDTabs tab)
    {
        hudHandler.m_current_tab = tab;
        SetHUDButtonSelected(tab);
    }

    /// <summary>
    /// Each Trigger method is ChangeTab with a fixed tab; note that TriggerGacha selects BuildTab.
    /// </summary>
    public void TriggerQuest()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.QuestTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.QuestTab);
    }

    public void TriggerTeam()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.TeamTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.TeamTab);
    }

    public void TriggerShop()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.ShopTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.ShopTab);
    }

    public void TriggerGacha()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.BuildTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.BuildTab);
    }

    public void TriggerSocial()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.SocialTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.SocialTab);
    }

    public void TriggerInfo()
    {
        hudHandler.m_current_tab = HUDHandler.HUDTabs.InfoTab;
        SetHUDButtonSelected(HUDHandler.HUDTabs.InfoTab);
    }

    // HUD button handle
	private void onButtonHUDPressed( params object[] param )
	{
        TutorialService tutorialService = EvbeDor.Service.Get<TutorialService>();

        // The first argument must be a boxed HUDHandler.HUDTabs; any other value makes this cast
        // throw.
        HUDHandler.HUDTabs tab = (HUDHandler.HUDTabs)param[0];

        // Each of these three gates ends the press before tab state, popups or highlight are
        // touched.
        if (!hudHandler.OnBottomHudPressed())
        {
            return;
        }

        if (EvbeDor.Service.Get<PopupService>().IsPolling)
        {
            return;
        }

        if (EvbeDor.Service.Get<HUDService>().IsLocked())
        {
            return;
        }

        #region

        // For Build the press stops when GameUtility.CheckGachaComplete returns true, and for
        // Social when GameUtility.CheckTutorialComplete returns true; the other tabs skip both
        // checks.
        if (tab == HUDHandler.HUDTabs.BuildTab)
        {
            if (GameUtility.CheckGachaComplete())
            {
                return;
            }
        }
        else if (tab == HUDHandler.HUDTabs.SocialTab)
        {
            if (GameUtility.CheckTutorialComplete())
            {
                return;
            }
        }
        // checkDlc is set for build once the gacha tutorial is done, and for social once the tutorial
        // is complete. With a network, a true CheckForDLC then ends the press.
        bool checkDlc = false;
        #region
        if (tab == HUDHandler.HUDTabs.BuildTab)
        {
            if (EvbeDor.Service.Get<TutorialService>().HasCompleteGachaTutorial())
            {
                checkDlc = true;
            }
        }
        else if (tab == HUDHandler.HUDTabs.SocialTab)
        {
            if (EvbeDor.Service.Get<TutorialService>().TutorialComplete)
            {
                checkDlc = true;
            }
        }
        #endregion
        if (checkDlc)
        {
            if (!EvbeDorUtilities.IsNetworkNotAvailable() && GameUtility.CheckForDLC())
            {
                return;
            }
        }

        // Without a network, Build shows the network popup but does not return, so the switch
        // below still runs.
        if (tab == HUDHandler.HUDTabs.BuildTab)
        {
            if(EvbeDorUtilities.IsNetworkNotAvailable())
            {
                EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            }
        }

        // Leaving the Team tab hides the team scene here, while m_current_tab still holds the old
        // tab.
        if (hudHandler.m_current_tab == HUDHandler.HUDTabs.TeamTab && tab != HUDHandler.HUDTabs.TeamTab)
        {
            EvbeDor.Service.Get<HUDService>().ShowTeamScene(false);
        }

        #endregion

		// Except for Quest, each case treats a press of the tab that is already current, or any
		// press during the started SQUADSETUP tutorial step, as "back out inside the tab"; other
		// presses navigate to the new tab.
		switch(tab)
		{
			////////////////////////////////////////////////
			//
            //CASE: Quest Tab Selected
			//
			case HUDHandler.HUDTabs.QuestTab:
			{
                // Pressing Quest again only backs out of a shop on top and returns early, so no
                // analytics or QuestButtonPressed event fire.
                if (hudHandler.m_current_tab == HUDHandler.HUDTabs.QuestTab)
                {
                    ShopScene shop = GetShopOnTopestPopup();

                    if (shop != null)
                    {
                        shop.OnShopBackButtonClicked();
                    }
                    return;
                }

                // Analytics are sent before m_current_tab is overwritten, so the "from" argument
                // is the tab being left.
                AnalyticsManager.trackNavigate("BOTTOM_HUD_QUEST", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.QuestTab.ToString());
				EvbeDor.Service.Get<HUDService>().EnableSquadFrame(true);

				// Entering the fight tab ends the SQUADSETUP tutorial step if it is running.
				if (tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					tutorialService.EndCurrentTutorial(true);
                    AnalyticsManager.trackFirstTimeUserTeamExperience(6, "enter_fight_tab");
				}
				EvbeDor.Service.Get<PopupService>().CloseAllPopups();
                hudHandler.m_current_tab = HUDHandler.HUDTabs.QuestTab;
				EvbeDor.Service.Get<HUDService>().SetHUDTitle(Text.Get("HUD_FIGHT"));

				// Invoke questButtonPressed Action Listener
                EvbeDor.Service.Get<InboxService>().GetInboxData();
				SetHUDButtonSelected(tab);
				// Raised last, once popups are closed, the title is set and the highlight is on
				// Quest.
				QuestButtonPressed.InvokeEvent();
				break;
			}

			////////////////////////////////////////////////
			//
            //CASE: Team Tab Selected
			//
			case HUDHandler.HUDTabs.TeamTab:
			{
				// && binds tighter than ||, so this reads: current tab is Team, or (step is
				// SQUADSETUP and the tutorial has started).
				if (hudHandler.m_current_tab == HUDHandler.HUDTabs.TeamTab || tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					PanelControl tmpController = EvbeDor.Service.Get<PopupService>().GetTopestPopup().GetComponentInChildren<PanelControl>();

					// If unit management is already showing, nothing happens; if a PanelControl
					// exists, it leaves unit management; with no PanelControl, it falls back to
					// shop and squad-edit handling.
					if (tmpController != null && tmpController.IsUnitManagmentActive())
					{


					}
					else if (tmpController != null)
					{
						tmpController.UnitManagement(false);
					}
					else if(tmpController == null)
					{
						//it currently at shop page, but not from bottom icon.
						ShopScene tmpSS = GetShopOnTopestPopup();
						if (tmpSS != null)
						{
							tmpSS.OnShopBackButtonClicked();
						}

                        // The top popup is read again after the shop back step, so the squad-edit
                        // check sees whatever is on top now.
                        GameObject go = EvbeDor.Service.Get<PopupService>().GetTopestPopup();
                        if (go.GetComponentInChildren<SquadEditHandler>() != null)
                        {

                            EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
                        }
                    }
				}
				else
				{
                    // Team navigation closes all popups first, then shows the squad frame, the
                    // team scene and the unit select popup, in that order.
                    AnalyticsManager.trackNavigate("BOTTOM_HUD_TEAM", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.TeamTab.ToString());
                    hudHandler.m_current_tab = HUDHandler.HUDTabs.TeamTab;
					EvbeDor.Service.Get<PopupService>().CloseAllPopups();
					EvbeDor.Service.Get<HUDService>().EnableSquadFrame(true);
					EvbeDor.Service.Get<HUDService>().ShowTeamScene(true);
					EvbeDor.Service.Get<PopupService>().ShowUnitSelect();

					SetHUDButtonSelected(tab);
				}
				break;
			}

			////////////////////////////////////////////////
			//
            //CASE: Shop Tab Selected
			//
			case HUDHandler.HUDTabs.ShopTab:
			{
				if (hudHandler.m_current_tab == HUDHandler.HUDTabs.ShopTab || tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					ShopScene tmpController = EvbeDor.Service.Get<PopupService>().GetTopestPopup().GetComponentInChildren<ShopScene>();

                    // Re-pressing Shop does nothing on the main list and otherwise returns the
                    // shop to its main list.
                    if (tmpController != null && tmpController.shopState == ShopState.ShopStateMain)
                    {

                    }
                    else if(tmpController != null)
                    {
                        tmpController.SwitchToMainList();
                    }
				}
				else
				{
                    AnalyticsManager.trackNavigate("BOTTOM_HUD_SHOP", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.ShopTab.ToString());
					hudHandler.m_current_tab = HUDHandler.HUDTabs.ShopTab;
                    EvbeDor.Service.Get<PopupService>().CloseAllPopups();
					EvbeDor.Service.Get<PopupService>().ShowShopPopup(ShopState.ShopStateMain);
					EvbeDor.Service.Get<HUDService>().SetHUDTitle(Text.Get("HUD_SHOP"));

					SetHUDButtonSelected(tab);
				}
				break;
			}

			////////////////////////////////////////////////
			//
            //CASE: Build Tab Selected
			//
			case HUDHandler.HUDTabs.BuildTab:
			{
				// Re-pressing Build only backs out of a shop found on top.
				if (hudHandler.m_current_tab == HUDHandler.HUDTabs.BuildTab || tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					ShopScene tmpController = GetShopOnTopestPopup();

					if (tmpController != null)
					{
						tmpController.OnShopBackButtonClicked();
					}
				}
				else
				{
                    AnalyticsManager.trackNavigate("BOTTOM_HUD_BUILD", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.BuildTab.ToString());
                    hudHandler.m_current_tab = HUDHandler.HUDTabs.BuildTab;
					EvbeDor.Service.Get<PopupService>().CloseAllPopups();
					EvbeDor.Service.Get<PopupService>().ShowGachaPopup();

					SetHUDButtonSelected(tab);
				}
				break;
			}

			////////////////////////////////////////////////
			//
            //CASE: Social Tab Selected
			//
			case HUDHandler.HUDTabs.SocialTab:
			{
				if (hudHandler.m_current_tab == HUDHandler.HUDTabs.SocialTab || tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					// Back-out priority is a Social scene that is off its main page, then an Inbox
					// scene, then a shop; a Social scene already on its main page ends the chain
					// without action.
					SocialScene tmpSocialSC = EvbeDor.Service.Get<PopupService>().GetTopestPopup().GetComponentInChildren<SocialScene>();
                    InboxScene tmpInboxScne = EvbeDor.Service.Get<PopupService>().GetTopestPopup().GetComponentInChildren<InboxScene>();
					if (tmpSocialSC != null && tmpSocialSC.IsMainPageActive())
					{
					}
					else if(tmpSocialSC != null)
					{
						tmpSocialSC.BackButtonPressed();
					}
                    else if (tmpInboxScne != null)
                    {
                        tmpInboxScne.OnInboxBackButtonClicked();
                    }
                    else if(tmpSocialSC == null && tmpInboxScne == null)
                    {
                        ShopScene tmpShopSC = GetShopOnTopestPopup();

                        if (tmpShopSC != null)
                        {
                            tmpShopSC.OnShopBackButtonClicked();
                        }
                    }

				}
				else
				{
                    AnalyticsManager.trackNavigate("BOTTOM_HUD_SOCIAL", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.SocialTab.ToString());
                    hudHandler.m_current_tab = HUDHandler.HUDTabs.SocialTab;
					EvbeDor.Service.Get<PopupService>().CloseAllPopups();
					EvbeDor.Service.Get<PopupService>().ShowSocialPopup();

					SetHUDButtonSelected(tab);
				}
				break;
			}
			////////////////////////////////////////////////
			//
            //CASE: Info Tab Selected
			//
			case HUDHandler.HUDTabs.InfoTab:
			{
				// During the tutorial path with another tab current, this branch does nothing; it
				// acts only when Info is current and the top popup has no InfoPopupHandler.
				if (hudHandler.m_current_tab == HUDHandler.HUDTabs.InfoTab || tutorialService.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP && tutorialService.TutorialStarted)
				{
					InfoPopupHandler tmpInfoPopup = EvbeDor.Service.Get<PopupService>().GetTopestPopup().GetComponentInChildren<InfoPopupHandler>();
					if (hudHandler.m_current_tab == HUDHandler.HUDTabs.InfoTab && tmpInfoPopup == null){

                        ShopScene tmpController = GetShopOnTopestPopup();
                        if (tmpController != null)
                        {
                            tmpController.OnShopBackButtonClicked();
                        }
                        else
                        {
                            // With no shop on top, the top popup is closed and the info screen is
                            // reopened.
                            EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
                            EvbeDor.Service.Get<PopupService>().ShowInfo();
                        }
					}
				}
				else
				{
                    AnalyticsManager.trackNavigate("BOTTOM_HUD_INFO", hudHandler.m_current_tab.ToString(), HUDHandler.HUDTabs.InfoTab.ToString());
                    // Info is the only tab that stores the tab it came from in m_prev_tab.
                    hudHandler.m_prev_tab = hudHandler.m_current_tab;
					hudHandler.m_current_tab = HUDHandler.HUDTabs.InfoTab;
					EvbeDor.Service.Get<PopupService>().CloseAllPopups();
					EvbeDor.Service.Get<PopupService>().ShowInfo();

					SetHUDButtonSelected(tab);
				}
				break;
			}
		}
	}


    /// <summary>
    /// Every entry in m_hudButtons must carry a SingleHUDButton; only buttons whose m_buttonType
    /// matches are selected, and all others are deselected, so several buttons can be lit if they
    /// share a type.
    /// </summary>
    private void SetHUDButtonSelected(HUDHandler.HUDTabs buttonType)
    {
        foreach (GameObject go in m_hudButtons)
        {
            if (go.GetComponent<SingleHUDButton>().m_buttonType == buttonType)
            {
                go.GetComponent<SingleHUDButton>().SetSelectedState(true);
            }
            else
            {
                go.GetComponent<SingleHUDButton>().SetSelectedState(false);
            }
        }
    }

    /// <summary>
    /// The event arguments are ignored; this moves only the highlight and leaves
    /// hudHandler.m_current_tab unchanged.
    /// </summary>
    private void BackToQuest(params object[] objects)
    {
        SetHUDButtonSelected(HUDHandler.HUDTabs.QuestTab);
    }

    private void SetQuestHighlighted()
    {
        SetHUDButtonSelected(HUDHandler.HUDTabs.QuestTab);
    }
    /// <summary>
    /// Turns input to the bar on or off by toggling each button's collider; the highlight and tab
    /// state stay as they are.
    /// </summary>
    public void ToEnableBottomButtons(bool enable)
    {
        foreach (GameObject go in m_hudButtons)
        {
            go.collider.enabled = enable;
        }
    }

    /// <summary>
    /// Returns null when there is no top popup or no ShopScene on it or beneath it, and callers
    /// check for that.
    /// </summary>
    private ShopScene GetShopOnTopestPopup()
    {
        GameObject tmpGO = EvbeDor.Service.Get<PopupService>().GetTopestPopup();
        ShopScene tmpScene = null;
        if (tmpGO != null)
        {
            tmpScene = tmpGO.GetComponentInChildren<ShopScene>();
        }

        return tmpScene;
    }

    [SerializeField] private UIAtlas m_hud_atlas;   // 通常テクスチャAtlas

    /// <summary>
    /// Holds m_current_tab and m_prev_tab, the tab state read and written throughout the click
    /// handler.
    /// </summary>
    [SerializeField] private HUDHandler hudHandler;
    [SerializeField] private UIImageButton m_button;

    // Text label items
    [SerializeField] private UILabel m_hud0;
	[SerializeField] private UILabel m_hud1;
	[SerializeField] private UILabel m_hud2;
	[SerializeField] private UILabel m_hud3;
	[SerializeField] private UILabel m_hud4;
    [SerializeField] private UILabel m_hud5;

    /// <summary>
    /// The tab buttons scanned by SetHUDButtonSelected and ToEnableBottomButtons.
    /// </summary>
    [SerializeField] private GameObject[] m_hudButtons;
}
