/*
 * Opens, stacks and closes popup prefabs, and manages a few persistent overlays. Every Show method
 * goes through CreatePopup, which loads the named prefab through AssetService from the "Popup"
 * group and instantiates it. It then puts the popup on its own render layer and camera depth,
 * pushes it on a stack and returns it, so the caller can initialize the handler component inside.
 * The layer and depth counters rise with each popup and fall with each close, so newer popups draw
 * over older ones. CloseTopestPopup and CloseAllPopups unwind the stack newest first. The fade,
 * blocking, frame rate and polling overlays are created lazily from "Persistent", kept off the
 * stack and reused.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using EvbeDor;
using UnityEngine;

public class PopupService : CSingleton
{
    public GameObject PlayerInfo { get; private set; }
    /// <summary>
    /// The polling and splash polling objects are built on their first show and afterwards only
    /// toggled active; nothing in this class destroys them.
    /// </summary>
    private GameObject m_fadeObject, m_pollingObject, m_splashpollingObject;
    private GameObject m_blockingObject;
    private GameObject m_hackObject;
    private GameObject m_wowWidget;
    private GameObject m_framerateObject;
    private GameObject m_sliderMenuObject;
    /// <summary>
    /// Number of ShowPolling calls not yet matched by HidePolling; the spinner stays visible while
    /// it is above zero, and HidePolling clamps it so it never stays negative.
    /// </summary>
    private int m_showPollingCount = 0;
    /// <summary>
    /// Open popups in the order they were opened; the top entry is the newest, drawn last and
    /// closed first by CloseTopestPopup.
    /// </summary>
    private Stack<GameObject> m_popupStack = new Stack<GameObject>();
    private GameObject m_AchievementPopupObject;
    private GameObject m_backgroundLayerObj;

    /// <summary>
    /// Layer for the next popup. It starts at 11 and tracks 11 plus the number of stacked popups,
    /// because CreatePopup increments it and every pop decrements it.
    /// </summary>
    private int m_currentLayer = 11;
    /// <summary>
    /// Camera depth for the next popup, following the same rule from 5; a higher depth renders
    /// later, so each new popup covers the ones below it.
    /// </summary>
    private int m_currentDepth = 5;
    /// <summary>
    /// Written by ShowShopPopup before the shop prefab is created, so it holds the mode of the most
    /// recent shop opening.
    /// </summary>
    public ShopState m_shopState;

    private void OnEnable()
    {

    }

    private void OnDisable()
    {
    }

    public GameObject Fade
    {
        get
        {
            // Unity's overloaded equality makes a destroyed object compare equal to null, so if
            // the fade object was destroyed elsewhere a fresh one is created on the next access.
            if (m_fadeObject == null)
            {
                m_fadeObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "BH6Fade")) as GameObject;
            }

            return m_fadeObject;
        }
    }
    
    public GameObject Blocking
    {
        get
        {
            // Same lazy creation as Fade; this object never goes on the popup stack, so it gets no
            // layer or depth from the counters.
            if (m_blockingObject == null)
            {
                m_blockingObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "Blocking")) as GameObject;
            }

            return m_blockingObject;
        }
    }
    
    /// <summary>
    /// Null until the first ShowPolling call creates the object.
    /// </summary>
    public GameObject Polling
    {
        get
        {
            return m_pollingObject;
        }
    }
    public GameObject SplashPolling
    {
        get
        {
            return m_splashpollingObject;
        }
    }


    public bool IsPolling
    {
        get
        {
            // For example, after two ShowPolling calls and one HidePolling the count is 1 and this
            // is still true.
            return m_showPollingCount > 0;
        }
    }

    public void ShowRareUnitWarningPopup()
    {
        CreatePopup("RareUnit_Attention_Popup");
    }

    public void ShowEvoloveAnimation(uint UnitID, int materialNumber)
    {
        GameObject newPopup = CreatePopup("UnitEvolvePopUp");
        if (newPopup != null)
        {
            UnitEvolveAnimationPanel panel = newPopup.GetComponentInChildren<UnitEvolveAnimationPanel>();
            panel.SetData(UnitID, materialNumber);
        }
    }
    public void ShowHiroPrompt(bool forGacha = false)
    {
        // Created with aboveEverything, so its camera depth is 56 rather than the next stacked
        // depth, though it still takes the next layer and a stack slot.
        CreatePopup("HiroPrompt_Popup", true);
        // The gacha variant flags the tutorial dialogue, hides its arrows and loads gacha text;
        // otherwise only the default text is set.
        if(forGacha)
        {
            Service.Get<TutorialService>().Dialogue.m_forGacha = forGacha;
            Service.Get<TutorialService>().Dialogue.EnableArrows(false);
            Service.Get<TutorialService>().Dialogue.SetGachaText();
        }
        else
        {
            Service.Get<TutorialService>().Dialogue.SetText();
        }
    }
    
    public void ShowStarterSelection()
    {
        CreatePopup("StarterUnitSelection_popup");
    }

    public void ShowUnitDetail(Unit unit, GalnovoAction callBack = null, bool _openHUDAfterExtraAction = false, bool showlock= true)
    {
        GameObject newPopup = CreatePopup("UnitDetailDisplay");

        // The extra action is attached only when one is given, while the open-HUD flag is passed
        // on in both branches.
        if (newPopup != null && callBack != null)
        {
            UnitRemovePopup component = newPopup.GetComponentInChildren<UnitRemovePopup>();
            component.m_extraAction = callBack;
            component.m_openHUDAfterExtraAction = _openHUDAfterExtraAction;
        }
        else if(newPopup != null)
        {
            UnitRemovePopup component = newPopup.GetComponentInChildren<UnitRemovePopup>();
            component.m_openHUDAfterExtraAction = _openHUDAfterExtraAction;
        }

        // Hands the unit display the lock visibility and the unit to show.
        UnitSoloDisplay soloDisplay = newPopup.GetComponentInChildren<UnitSoloDisplay>();
        if (soloDisplay != null)
        {
            soloDisplay.ShowLock(showlock);
            soloDisplay.displayUnit = unit;
        }

        // Counts one view of the unit details page per call.
        AnalyticsManager.trackViewCount("UNIT_DETAILS_PAGE");
    }

    public void ShowUnitDetailSwipe(GalnovoAction callBack = null, bool _openHUDAfterExtraAction = false)
    {
        GameObject newPopup = CreatePopup("UnitDetailPopupSwipe");

        // Same callback handling as ShowUnitDetail, but this swipe variant receives no unit.
        if (newPopup != null && callBack != null)
        {
            UnitRemovePopup component = newPopup.GetComponentInChildren<UnitRemovePopup>();
            component.m_extraAction = callBack;
            component.m_openHUDAfterExtraAction = _openHUDAfterExtraAction;
        }
        else if (newPopup != null)
        {
            UnitRemovePopup component = newPopup.GetComponentInChildren<UnitRemovePopup>();
            component.m_openHUDAfterExtraAction = _openHUDAfterExtraAction;
        }
        
        AnalyticsManager.trackViewCount("UNIT_DETAILS_PAGE");
    }

    public void ShowGachaPopup()
    {
        CreatePopup("Gacha_Popup");
    }

    public void ShowGachaAnimationPopup(GachaType type, List<Unit> unitList, GalnovoAction onGachaAnimationFinishedCallback = null)
    {
        // The premium gacha type gets its own animation prefab; every other type uses the regular
        // one.
        var prefabName = type == GachaType.GachaTypePremium ? "GachaAnimationPremiumPopup" : "GachaAnimationPopup";
        var newPopup = CreatePopup(prefabName);
        if (newPopup != null)
        {
            GachaAnimationHandler handler = newPopup.GetComponentInChildren<GachaAnimationHandler>();
            handler.Init(type, unitList, onGachaAnimationFinishedCallback);
        }
    }
    
    public void ShowNewUnitAnimationPopup(Unit unit, GalnovoAction onNewUnitAnimationFinishedCallback = null)
    {
        var newPopup = CreatePopup("NewUnitAnimationPopup");
        if (newPopup != null)
        {
            NewUnitAnimationHandler handler = newPopup.GetComponentInChildren<NewUnitAnimationHandler>();
            handler.Init(unit, onNewUnitAnimationFinishedCallback);
        }
    }

    public void ShowShopPopup(ShopState shopState = ShopState.ShopStateMain, HUDHandler.HUDTabs prevTab = HUDHandler.HUDTabs.QuestTab)
    {
        // Stored before CreatePopup, so the state is already set when the new shop is instantiated
        // and its scripts start.
        this.m_shopState =  shopState;
        GameObject newPopup;
        newPopup = CreatePopup("Shop_Popup");
        // Only the IAP-only and in-battle states get an extra launch call; other states, including
        // the default main state, open as the prefab sets them up. prevTab is used only in the
        // IAP-only case.
        if(newPopup != null && shopState == ShopState.ShopStateIAPOnly)
        {
            ShopScene scene = newPopup.GetComponentInChildren<ShopScene>();
            scene.LaunchIAPOnly(prevTab);
        }
        else if(newPopup != null && shopState == ShopState.ShopStateInBattle)
        {
            ShopScene scene = newPopup.GetComponentInChildren<ShopScene>();
            scene.launchInBattle();
        }
    }

    public void ShowShopConfirmationPopup(ShopConfirmationType type, int quantity, int totalCost, String title = "", GalnovoAction cancelCallback =  null, GalnovoAction buyCallback = null)
    {
        GameObject newPopup;
        newPopup = CreatePopup("ShopConfirmationPopup");
        if (newPopup != null)
        {
            ShopConfirmationPopupHandler script = newPopup.GetComponentInChildren<ShopConfirmationPopupHandler>();
            script.Init(type, quantity, totalCost, title, cancelCallback, buyCallback);
        }
    }
    
    public void ShowShopSuccessPopup(ShopConfirmationType type, int quantity, GalnovoAction okCallback = null)
    {
        GameObject newPopup;
        newPopup = CreatePopup("ShopSuccessPopup");
        if (newPopup != null)
        {
            ShopSuccessPopupHandler script = newPopup.GetComponentInChildren<ShopSuccessPopupHandler>();
            script.Init(type, quantity, okCallback);
        }
    }

    public void ShowShopSuccessPopupForHeroPowerAndIAP(int heropowerQuantity, int iapQuantity, GalnovoAction okCallback = null)
    {
        GameObject newPopup;
        // Same prefab as ShowShopSuccessPopup, but initialized with a hero power quantity and an
        // IAP quantity instead of a single confirmation type.
        newPopup = CreatePopup("ShopSuccessPopup");
        if (newPopup != null)
        {
            ShopSuccessPopupHandler script = newPopup.GetComponentInChildren<ShopSuccessPopupHandler>();            
            script.InitForHeroPowerAndIAP(heropowerQuantity,iapQuantity, okCallback);
        }
    }
    
    public GameObject ShowShopBuyHeroPowerPopup()
    {
        // Returns the popup so the caller can configure or close it itself.
        return CreatePopup("ShopBuyHeroPowerPopup");
    }

    public GameObject ShowShopBuyIAPPopupForHeroPower(int heroPowerKey)
    {
        GameObject newPopup;
        newPopup = CreatePopup("ShopBuyIAPPopup");
        if (newPopup != null)
        {
            IAPScrollPanel script = newPopup.GetComponentInChildren<IAPScrollPanel>();
            // If the prefab has no scroll panel the popup still opens without purchase setup, and
            // it is returned either way.
            if (script != null)
            {                
                script.InitPurchaseForHeroPower(heroPowerKey);
            }
        }
        return newPopup;
    }

    public GameObject ShowShopBuyIAPPopupForContinue()
    {
        GameObject newPopup;
        newPopup = CreatePopup("ShopBuyIAPPopup");
        if (newPopup != null)
        {
            IAPScrollPanel script = newPopup.GetComponentInChildren<IAPScrollPanel>();
            if (script != null)
            {                
                script.InitPurchaseForContinue();
            }
        }
        return newPopup;
    }


    public void ShowBundleInformationPopup(BundleObject bundleObject, GalnovoAction purchaseAction, GalnovoAction closeAction = null)
    {
        var newPopup = CreatePopup("BundleInformationPopup");
        // With a null bundle object the popup still opens and stays on the stack; only its handler
        // is left uninitialized.
        if (newPopup != null && bundleObject != null)
        {
            var handler = newPopup.GetComponentInChildren<BundleInformationPopupHandler>();
            handler.Init(bundleObject, purchaseAction, closeAction);
        }
    }

    /// <summary>
    /// Lists the units of a bundle as unit items (type 6), titled with the name of the bundle's
    /// gacha (GachaService.BundleData) when it has one. The button closes it.
    /// </summary>
    public void ShowBundlePreviewNoBackground(List<uint> unitIds)
    {
        GameObject newPopup = CreatePopup("BundlePreview_NoBackground_Popup");
        if (newPopup != null)
        {
            // Builds one reward per unit ID, in the same order, with type 6 for each. An empty
            // list opens the popup with no items.
            CustomReward[] units = new CustomReward[unitIds.Count];
            for (int i = 0; i < unitIds.Count; i++)
            {
                units[i] = new CustomReward(6, new Unit(unitIds[i]));
            }
            Gacha gacha = Service.Get<GachaService>().BundleData;
            GeneralPopupRewardHandler script = newPopup.GetComponentInChildren<GeneralPopupRewardHandler>();
            // With no bundle gacha the title falls back to an empty string; the message and button
            // name are empty and no action is passed.
            script.Init(null, (gacha != null) ? gacha.BannerName : string.Empty, string.Empty, string.Empty, units);
        }
    }

    public void ShowHeroUnlockScreen2Popup(uint hero_id)
    {

        GameObject newPopup;
        newPopup = CreatePopup("HeroReward_Popup");
        if (newPopup != null)
        {
            HeroRewardHandler script = newPopup.GetComponentInChildren<HeroRewardHandler>();
            // Shares the HeroReward prefab with ShowHeroUnlockScreen1Popup; the only difference is
            // false passed to SetHero here and true there.
            script.SetHero(hero_id, false);
        }
    }

    public void ShowHeroUnlockScreen1Popup(uint hero_id) 
    {

        GameObject newPopup;
        newPopup = CreatePopup("HeroReward_Popup");
        if (newPopup != null)
        {
            HeroRewardHandler script = newPopup.GetComponentInChildren<HeroRewardHandler>();
            script.SetHero(hero_id, true);
        }
    }
    public void ShowSocialPopup()
    {
        CreatePopup("Social_Popup");
    }

    public void ShowSquadEdit(bool showeditbutton = false)
    {
        GameObject newPopup = CreatePopup("SquadEdit2.0_Popup");
        if (newPopup != null)
        {
            SquadEditHandler script = newPopup.GetComponentInChildren<SquadEditHandler>();
            // Shows or hides the squad edit button according to the argument, which defaults to
            // false.
            script.SwitchEditButton(showeditbutton);
        }
    }

    public void ShowSquadEditSelection()
    {
        CreatePopup("EditSquadSelectionPopup");
    }

    public void ShowSpecialEvents()
    {
        CreatePopup("SpecialEvents_Popup");
    }
    public void ShowSpecialEventsLevel(MEventData data)
    {
        GameObject newPopup = CreatePopup("SpecialEventsLevel_Popup");
        if (newPopup != null)
        {
            EventsLevelHandler script = newPopup.GetComponentInChildren<EventsLevelHandler>();
            script.SetData(data);
        }
    }

    public void ShowLevelInfo()
    {
        CreatePopup("LevelInfo2.0_Popup");
    }

    public void ShowDeveloperHack()
    {
        CreatePopup("DeveloperHack_Popup");
    }

    public void ShowUnitSelect()
    {
        CreatePopup("UnitScene_Popup");
    }

    public void ShowQuestDetail()
    {
        CreatePopup("Quest_Popup");
    }

    public void ShowLevelSelect()
    {
        CreatePopup("LevelSelect_Popup");
    }
    public void ShowBattleSelect()
    {
        CreatePopup("BattleSelectCytera2.0_Popup");
    }

    public void ShowBattleSelectInfo()
    {
        CreatePopup("BattleSelectCyteraInfo_Popup");
    }

    public void ShowBattleSelectHero()
    {
        CreatePopup("BattleSelectHeroCytera_Popup");
    }

    public void ShowHeroSelect()
    {
        CreatePopup("HeroSelect_Popup");
    }

    public void ShowBattleEnd(GameObject hud)
    {
        GameObject newPopup = CreatePopup("BattleEndCytera_Popup2.0");
        if(newPopup != null)
        {
            PostBattleHandler2 script = newPopup.GetComponentInChildren<PostBattleHandler2>();
            script.SetHUD(hud);
        }
    }

    public void ShowInsufficientEnergy()
    {
        CreatePopup("InsufficientEnergy_Popup");
    }

    public void ShowSettings()
    {
        CreatePopup("Settings_Popup");
    }

    public void ShowInfo()
    {
        CreatePopup("Info_Popup");
    }

    public void ShowOptions()
    {
        CreatePopup("Options_Popup");
    }

    public void ShowGlossary()
    {
        CreatePopup("Glossary_Popup");
    }

    public void ShowStoryInfoPopup()
    {
        CreatePopup("StoryInfo_Popup");
    }

    public void ShowUserProfilePopup()
    {
        CreatePopup("UserProfilePopup");
    }

    public void ShowAboutPopup()
    {
        CreatePopup("AboutPopup");
    }
    
    public void ShowHelpAndTipsPopup()
    {
        CreatePopup("HelpAndTipsPopup");
    }
    
    public void ShowCodexPopup()
    {
        CreatePopup("CodexPopup");
    }

    public void ShowNetworkUnAvailable()
    {
        // Shown above everything with no button action.
        ShowErrorPopup(Text.Get("POPUP_GENERAL_FAILURE_TITLE"), Text.Get("POPUP_GENERAL_NO_INTERNET_MESSAGE"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), null, true);
    }


    public void ShowIAPUnavailable(GalnovoAction callback = null)
    {

        // Not raised above everything, so this popup takes the normal next depth.
        ShowGeneralPopup(Text.Get("POPUP_APPSTORE_ERROR_TITLE"), Text.Get("POPUP_APPSTORE_ERROR_DESCRIPTION"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), (object[] action) => 
        {
            // CloseTopestPopup closes this general popup only if nothing newer was opened on top
            // of it; the caller's callback runs afterwards.
            Service.Get<PopupService>().CloseTopestPopup();
            if(callback != null)
            {
                callback.InvokeEvent();
            }
        }
        );
    }
    public void ShowErrorPopup(string title, string message, ErrorType errorType = ErrorType.OtherErrors, string buttonName = "", GalnovoAction action = null,bool aboveEverything=false)
    {
        GameObject newPopup;
        // With aboveEverything the camera depth is fixed at 56 instead of the stacked depth that
        // counts up from 5.
        newPopup = CreatePopup("Error_Popup", aboveEverything);
        if (newPopup != null)
        {
            ErrorPopupHandler script = newPopup.GetComponentInChildren<ErrorPopupHandler>();
            script.Init(action, title, message, buttonName, errorType);
        }
    }
    public void ShowGeneralPopup(string title, string message, ErrorType errorType = ErrorType.OtherErrors, string buttonName1 = "", GalnovoAction buttonAction1 = null, string buttonName2 = "", GalnovoAction buttonAction2 = null, bool autoClose=false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("General_Popup");
        if (newPopup != null)
        {
            GeneralPopupHandler script = newPopup.GetComponentInChildren<GeneralPopupHandler>();
            script.Init(title, message, errorType, buttonName1, buttonAction1, buttonName2, buttonAction2,autoClose);
        }
    }
    public void ShowGeneralPopup2(string title, string message, ErrorType errorType = ErrorType.OtherErrors, string buttonName1 = "", GalnovoAction buttonAction1 = null, string buttonName2 = "", GalnovoAction buttonAction2 = null, bool autoClose=false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("General_Popup2");
        if (newPopup != null)
        {
            GeneralPopupHandler script = newPopup.GetComponentInChildren<GeneralPopupHandler>();
            // buttonName2 is not passed on; a single space is sent as the second button's name,
            // while buttonAction2 is still passed.
            script.Init(title, message, errorType, buttonName1, buttonAction1, " ", buttonAction2,autoClose);
        }
    }
    public void ShowGeneraPopupMisc(string title, string message, ErrorType errorType = ErrorType.OtherErrors, string buttonName1 = "", GalnovoAction buttonAction1 = null, string buttonName2 = "", GalnovoAction buttonAction2 = null, bool autoClose=false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("General_Popup_Misc");
        if (newPopup != null)
        {
            GeneralPopupHandler script = newPopup.GetComponentInChildren<GeneralPopupHandler>();
            // Same initialization as ShowGeneralPopup, on a different prefab.
            script.Init(title, message, errorType, buttonName1, buttonAction1, buttonName2, buttonAction2,autoClose);
        }
    }
    public void ShowGeneralPopupReward(string title, string message, CustomReward[] objList, string buttonName = "", GalnovoAction action = null, bool aboveEverything = false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("General_Popup_Reward", aboveEverything);
        if (newPopup != null)
        {
            GeneralPopupRewardHandler script = newPopup.GetComponentInChildren<GeneralPopupRewardHandler>();
            script.Init(action, title, message, buttonName, objList);
        }
    }
    public void ShowGenericSocialPopup(string title, SocialPlayer player, string okButtonName, GalnovoAction okAction, string cancelButtonName, GalnovoAction cancelAction, bool aboveEverything = false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("GenericSocialPopup", aboveEverything);
        if (newPopup != null)
        {
            GenericSocialPopupHandler script = newPopup.GetComponentInChildren<GenericSocialPopupHandler>();
            script.Init(title, player, okButtonName, okAction, cancelButtonName, cancelAction);
        }
    }

    public void ShowFriendDetailsPopup(SocialPlayer player, GalnovoAction onPopupClosedAction, bool aboveEverything = false)
    {
        GameObject newPopup;
        newPopup = CreatePopup("FriendDetailsPopup", aboveEverything);
        if (newPopup != null)
        {
            FriendDetailsPopupHandler script = newPopup.GetComponentInChildren<FriendDetailsPopupHandler>();
            script.Init(player, onPopupClosedAction);
        }
    }
    
    public void ShowStoryPopUp(int chapter)
    {
        GameObject newPopup;
        newPopup = CreatePopup("Story_PopUp");
        if (newPopup != null)
        {
            StoryControl script = newPopup.GetComponentInChildren<StoryControl>();
            script.Init(chapter);
        }
    }
    
    public void ShowDailyLogin(int days)
    {
        GameObject newPopup;
        // The daily login popup is always created above everything.
        newPopup = CreatePopup("Daily_Loging_Popup",true);
        if (newPopup != null)
        {
            DailyRewardList script = newPopup.GetComponentInChildren<DailyRewardList>();
            script.CreateDailyLoginList(days);
        }
    }
    
    public GameObject GetBackgroundLayerObj()
    {
        return m_backgroundLayerObj;
    }
    
    public void ShowSettingsPopup()
    {
        CreatePopup("Setting_Menu");
    }
    
    public void ShowLanguagePopup()
    {
        CreatePopup("Language_Menu");
    }
    
    public void ShowTournamentHistoryPopup()
    {
        CreatePopup("Tournament_History_Menu");
    }
    
    public void ShowInboxPopup()
    {
        CreatePopup("Inbox_Popup");
    }

    public void ShowInboxMsgClicked()
    {
        CreatePopup("InboxMsg_Menu");
    }

    public void ShowAchievementMenu()
    {
        CreatePopup("Achievement_Menu");
    }
    
    public void ShowIAPDisclaimerPopup()
    {
        CreatePopup("IAP_Disclaimer_Popup");
    }
    
    public GameObject ShowAchievementClaimPopup()
    {
        return CreatePopup("Achievement_Claim_Popup");
    }

    public void ShowVipClubMenu()
    {
        CreatePopup("Vip_Club_Menu");
    }

    public void ShowFrameRate()
    {
        // Created once and kept; later calls do nothing while the object exists. It is not on the
        // stack, so CloseAllPopups leaves it alone.
        if (m_framerateObject == null)
        {
            m_framerateObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "FrameRate")) as GameObject;
        }
    }
    
    public void ShowLeaderboard()
    {
        CreatePopup("Leaderboard_Menu");
    }

    public void ShowPolling(string label_text = "")
    {
        if (m_pollingObject == null)
        {
            m_pollingObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "BH6Polling")) as GameObject;
            // label_text is applied only when the object is first created; later calls with other
            // text leave the existing label unchanged.
            m_pollingObject.GetComponentInChildren<PollingHandler>().SetPollingText(label_text);
        }
        // Every call is counted, even when the spinner is already visible, so each call needs its
        // own HidePolling. For example, Show, Show, Hide leaves the count at 1 and the spinner on;
        // a second Hide turns it off.
        m_showPollingCount++;

        if (m_showPollingCount > 0 && !m_pollingObject.activeSelf)
        {
            m_pollingObject.SetActive(true);
        }
    }

    public void HidePolling()
    {
        m_showPollingCount--;
        // An extra HidePolling at count 0 drops it to -1, which is reset to 0, so the next
        // ShowPolling shows the spinner again at once.
        if (m_showPollingCount <=0)
        {
            m_showPollingCount = 0;
            // The null check covers a HidePolling call made before any ShowPolling has created the
            // object.
            if (m_pollingObject != null && m_pollingObject.activeSelf)
            {
                m_pollingObject.SetActive(false);
            }
        }
    }

    public void ShowSplashPolling()
    {
        if (m_splashpollingObject == null)
        {
            m_splashpollingObject = Instantiate(Service.Get<AssetService>().LoadFromResource("Persistent", "BH6SplashPolling")) as GameObject;
        }

        // Splash polling has no counter: each show activates it and calls StartLoading again, and
        // one hide ends it.
        if (!m_splashpollingObject.activeSelf)
        {
            m_splashpollingObject.SetActive(true);
        }
        m_splashpollingObject.GetComponentInChildren<SplashPolling>().StartLoading();
    }

    public void HideSplashPolling()
    {
        // Only an active splash gets EndLoading, so a hide without a prior show, or a second hide,
        // does nothing.
        if (m_splashpollingObject != null && m_splashpollingObject.activeSelf)
        {
            m_splashpollingObject.GetComponentInChildren<SplashPolling>().EndLoading();
            m_splashpollingObject.SetActive(false);
        }
    }
    
    public void CloseTopestPopup(bool unloadResource = false)
    {
        if (m_popupStack != null && m_popupStack.Count > 0)
        {
            GameObject popup = m_popupStack.Pop();
            // The counters drop even when the popped entry was already destroyed, which keeps them
            // in step with the stack size.
            m_currentDepth--;
            m_currentLayer--;
            // A popup destroyed by other code compares equal to null in Unity and is only removed
            // from the stack here; the asset unload is skipped for it too.
            if (popup != null)
            {
                Destroy(popup);
                popup = null;
                if (unloadResource)
                {
                    Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
                }
            }
            if (m_popupStack.Count == 0)
            {
                // The flag is cleared only when the last popup closes.
                GameStatus.ShowingPopup = false;
            }
        }
    }
    
    public void CloseAllPopups()
    {
        // Pops newest first and decrements once per entry. If the counters were in step, they end
        // back at 11 and 5.
        while (m_popupStack.Count > 0)
        {
            GameObject popup = m_popupStack.Pop();
            m_currentDepth--;
            m_currentLayer--;
            Destroy(popup);
        }
        GameStatus.ShowingPopup = false;

        // Runs on every call, even when the stack was already empty.
        Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
    }
    
    public GameObject GetTopestPopup()
    {
        if (m_popupStack.Count == 0)
        {
            return null;
        }
        // Peeks without removing, so the popup stays open and on the stack.
        return m_popupStack.Peek();
    }

    private GameObject CreatePopup(string popupName, bool aboveEverthing = false)
    {
        //For consistency, CreatePopup will always be shown
        GameObject newPopup = Instantiate(Service.Get<AssetService>().LoadFromResource("Popup", popupName)) as GameObject;
        
        // Forced active so that a prefab saved inactive still shows and its components run.
        if(!newPopup.activeSelf)
        {
            newPopup.SetActive(true);
        }

        Camera camera = newPopup.GetComponentInChildren<Camera>();
        UICamera uiCamera = newPopup.GetComponentInChildren<UICamera>();
        if (camera != null)
        {
            // The true argument includes inactive children, so objects enabled later also sit on
            // this popup's layer and render with its camera.
            foreach (Transform t in newPopup.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = m_currentLayer;
            }
            // For example, the first popup on layer 11 gets mask 1 << 11 = 2048, so its camera
            // draws only this popup's objects.
            camera.cullingMask = 1 << m_currentLayer;

            camera.depth = (aboveEverthing) ? 56 : m_currentDepth;
            // Clearing only depth keeps the colour drawn by lower cameras, so older popups and the
            // scene stay visible behind this one.
            camera.clearFlags = CameraClearFlags.Depth;
        }

        if (uiCamera != null)
        {
            // Limits this popup's UI camera to events on its own layer.
            uiCamera.eventReceiverMask = 1 << m_currentLayer;
        }

        // The counters advance even for aboveEverything popups and when no camera was found, so
        // each stack entry is matched by exactly one decrement on close.
        m_currentLayer++;
        m_currentDepth++;

        m_popupStack.Push(newPopup);

        return newPopup;
    }

    /// <summary>
    /// Works like CreatePopup, but for a "UiLayers" prefab placed on a fixed layer from
    /// BH6Constants.GameLayer. It is neither pushed on the stack nor counted, so closing popups
    /// never removes it.
    /// </summary>
    private GameObject CreateUiLayerOnTargetLayer(string uilayerName, BH6Constants.GameLayer targetLayer)
    {
        //For consistency, CreateUiLayer will always be shown
        GameObject newUilayer = Instantiate(Service.Get<AssetService>().LoadFromResource("UiLayers", uilayerName)) as GameObject;

        if (!newUilayer.activeSelf)
        {
            newUilayer.SetActive(true);
        }

        Camera camera = newUilayer.GetComponentInChildren<Camera>();
        UICamera uiCamera = newUilayer.GetComponentInChildren<UICamera>();
        if (camera != null)
        {
            foreach (Transform t in newUilayer.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = (int)targetLayer;
            }
            camera.cullingMask = 1 << (int)targetLayer;
            // Depth equals the layer number; for example, a layer value of 8 gives mask 256 and
            // depth 8.
            camera.depth = (int)targetLayer;
            // Clears neither colour nor depth, so the layer draws straight over whatever lower
            // cameras rendered.
            camera.clearFlags = CameraClearFlags.Nothing;

        }

        if (uiCamera != null)
        {
            uiCamera.eventReceiverMask = 1 << (int)targetLayer;
        }

        return newUilayer;
    }
}
