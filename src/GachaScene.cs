/*
 * Runs the gacha screen. On start it either loads a built-in tutorial gacha set or asks the server
 * for the gacha list. Enabled, unexpired entries are split into premium and social lists sorted by
 * ID, and one single-pull and one multi-pull gacha per currency is chosen for the buttons and
 * banners. A buy click from the confirmation panel is checked against the player's currency,
 * time-checked on the server for premium promos, then sent to the server; the reply deducts
 * currency, grants units and rewards, and queues the units in m_obtainedUnitList. A coroutine
 * loads each queued unit's assets, the reveal animation plays, and the returned units are shown
 * one detail screen at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using JsonFx.Json;

using EvbeDor;
using EvbeDor.Analytics;

/// <summary>
/// Gacha scene.
/// </summary>
public class GachaScene : MonoBehaviour
{
    /// <summary>
    /// Filled by LoadGachaDataStringIntoObject by GachaDataID and kept in ascending ID order;
    /// entries are only appended here, never removed.
    /// </summary>
    private List<Gacha> m_premiumGachaList = new List<Gacha>();
    private List<Gacha> m_socialGachaList = new List<Gacha>();

    [SerializeField] private GameObject m_backButton;
    [SerializeField] private GameObject m_premiumButton;
    [SerializeField] private GameObject m_socialButton;
    /// <summary>
    /// Must carry a GachaConfirmationPanel component; the premium and social button handlers write
    /// their gacha selection into it before activating it.
    /// </summary>
    [SerializeField] private GameObject m_confirmationPanel;
    [SerializeField] private GameObject m_gachaPanel;
    [SerializeField] private GameObject m_tutorialPanel;

    [SerializeField] private UITexture m_socialGachaBannerTexture;
    [SerializeField] private UITexture m_premiumGachaBannertexture;

    [SerializeField] private UILabel m_premiumLabel;
    [SerializeField] private UILabel m_socialLabel;

    /// <summary>
    /// Chosen in AssignGachaObjects. Any of the four can stay null when no matching entry was
    /// loaded, and the confirmation panel then receives null for that slot.
    /// </summary>
    private Gacha m_premiumSingleGacha;
    private Gacha m_premiumMultiGacha;
    private Gacha m_socialSingleGacha;
    private Gacha m_socialMultiGacha;

    /// <summary>
    /// Units granted by the latest pull, in server order; LoadNewUnits loads their assets, the
    /// animation popup receives this same list, and EndGachaAnimation clears it.
    /// </summary>
    private List<Unit> m_obtainedUnitList;
    /// <summary>
    /// Units handed back by the animation popup, consumed from the front by ShowUnitDetail one
    /// detail screen at a time.
    /// </summary>
    private List<Unit> m_displayUnitList;

    public static GalnovoAction OnUnitDetailButtonClicked;

    #region Unity Events
    /// <summary>
    /// The buy handler is attached only while this component is enabled; OnDisable removes the same
    /// handler, so purchase clicks aren't routed here while disabled or after destruction.
    /// </summary>
    private void OnEnable()
    {
        GachaConfirmationPanel.OnBuyGachaButtonClicked += OnBuyGachaButtonClicked;
    }

    private void OnDisable()
    {
        GachaConfirmationPanel.OnBuyGachaButtonClicked -= OnBuyGachaButtonClicked;
    }

    private void Start()
    {
        AnalyticsManager.trackViewCount("GACHA_PAGE");

        UIEventListener.Get(m_backButton).onClick += OnGachaBackButtonClicked;
		UIEventListener.Get(m_premiumButton).onClick += OnPremiumGachaButtonClicked;
        UIEventListener.Get(m_socialButton).onClick += OnSocialGachaButtonClicked;

        // Created here, so it exists before any pull can add to it; both pull paths start only
        // from a buy click after Start.
        m_obtainedUnitList = new List<Unit>();
        // Both panels start hidden; the gacha panel appears by sliding in once data is ready.
        m_confirmationPanel.SetActive(false);
        m_gachaPanel.SetActive(false);

        Service.Get< HUDService >().SetHUDTitle(Text.Get("HUD_BUILD"));

        m_premiumLabel.text = Text.Get("GACHA_MAIN_TITLE_PREMIUM");
        m_socialLabel.text = Text.Get("GACHA_MAIN_TITLE_SOCIAL");

		// prevent user from using gacha during tutorial
		if(Service.Get<TutorialService>().HasCompleteGachaTutorial() == false)
        {
            // In the tutorial the panel slides in with zero duration and the built-in data is
            // loaded synchronously, with no server round trip.
            GUIMenuSlideExtension.DoSlideIn(m_gachaPanel, 0.0f);

            m_tutorialPanel.SetActive(true);

            // Load in the tutorial gacha list
            LoadTutorialGachaData();
        }
        else
        {
            // The polling popup blocks input until GetGachaDataResponse hides it, on success or
            // failure.
            Service.Get< PopupService >().ShowPolling();
            Service.Get<EvbeDor.ServerService>().GetGachaData(0, GetGachaDataResponse);
        }
    }
    #endregion

    /// <summary>
    /// Linear search by ID in the list for the given type; returns null for any other type or for
    /// an ID that wasn't loaded.
    /// </summary>
    private Gacha FindGacha(GachaType type, int id)
    {
        if (type == GachaType.GachaTypePremium)
        {
            foreach (Gacha g in m_premiumGachaList)
            {
                if (g.ID == id)
                {
                    return g;
                }
            }
        }
        else if (type == GachaType.GachaTypeSocial)
        {
            foreach (Gacha g in m_socialGachaList)
            {
                if (g.ID == id)
                {
                    return g;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Checks the gacha cost against the player currency.
    /// </summary>
    /// <returns>Returns <c>true</c> if the gacha can be bought; otherwise, returns <c>false</c></returns>
    /// <param name="gachaType">Gacha type.</param>
    /// <param name="id">Identifier.</param>
    private bool checkCanBuyGacha(GachaType gachaType, int id)
    {
        GamePlayer gamePlayer = GameUtility.GetGamePlayer();
        bool canBuy = false;

        // Get the gacha from whichever list
        Gacha gacha = null;

        // Any type other than premium or social leaves the list null and the purchase is refused.
        List<Gacha> gachaList = null;

        if (gachaType == GachaType.GachaTypePremium)
        {
            gachaList = m_premiumGachaList;
        }
        else if (gachaType == GachaType.GachaTypeSocial)
        {
            gachaList = m_socialGachaList;
        }

        if (gachaList == null)
        {
            return false;
        }

        // The first entry with a matching ID is used; an ID missing from the loaded list refuses
        // the purchase.
        for (int i = 0; i < gachaList.Count; i++)
        {
            if (gachaList[i].ID == id)
            {
                gacha = gachaList[i];
                break;
            }
        }

        if (gacha == null)
        {
            return false;
        }

        // Only the currency that matches the gacha type is checked; the other cost field is
        // ignored.
        if (gachaType == GachaType.GachaTypePremium)
        {
            canBuy = gamePlayer.isEnoughPremiumCurrency(gacha.PremiumCurrencyCost);
        }
        else if (gachaType == GachaType.GachaTypeSocial)
        {
            canBuy = gamePlayer.isEnoughSocialCurrency(gacha.SocialCurrencyCost);
        }

        return canBuy;
    }

    private void GoToShopScene()
    {
        UnityEngine.Debug.Log("Going to IAP shop");
        Service.Get< IAPService >().launchLocation = "gacha";
        Service.Get< PopupService >().ShowShopPopup( ShopState.ShopStateIAPOnly, HUDHandler.HUDTabs.QuestTab );
    }

    private void PlayGachaAnimation(GachaType type)
    {
        // Both HUD bars stay hidden during the reveal; EndGachaAnimation or ShowUnitDetail reopens
        // them.
        Service.Get< HUDService >().OpenHUD( false, HUDService.HUDType.Both );

        // The shared obtained list itself is passed, and the popup hands the units to display back
        // to EndGachaAnimation as param[0].
        Service.Get< PopupService >().ShowGachaAnimationPopup( type, m_obtainedUnitList, EndGachaAnimation );
    }

    private void EndGachaAnimation(object[] param)
    {
        // Step 5 of the first-time gacha tracking; OnBuyGachaButtonClicked logs step 3.
        AnalyticsManager.trackFirstTimeUserGachaExperience( 5, "bot_reveal_dismissed" );

        // The returned list is kept for ShowUnitDetail, and the obtained list is cleared so the
        // next pull starts empty.
        m_displayUnitList = (List<Unit>) param[0];
        m_obtainedUnitList.Clear();

        if (m_displayUnitList.Count > 0)
        {
            ShowUnitDetail();
        }
        else
        {
            Service.Get< HUDService >().OpenHUD( true, HUDService.HUDType.Both );
        }
    }

    /// <summary>
    /// Shows the front unit and drops it from the queue. With more than one unit left, closing the
    /// detail screen calls this method again; the last unit is shown with no callback. Example: for
    /// units A, B, C, A and B are shown with a callback that re-enters here, and C with none.
    /// </summary>
    private void ShowUnitDetail()
    {
        // Reached when called on an empty queue; both HUD bars are restored.
        if (m_displayUnitList.Count == 0)
        {
            Service.Get< HUDService >().OpenHUD( true, HUDService.HUDType.Both );
            return;
        }

        // While a detail screen is open the top bar shows and the bottom bar is hidden.
        Service.Get< HUDService >().OpenHUD( true, HUDService.HUDType.Top );
        Service.Get< HUDService >().OpenHUD( false, HUDService.HUDType.Bottom );

        Unit unit = m_displayUnitList[0];

		// During the tutorial closing the detail screen finishes the tutorial rather than walking
		// the queue.
		if (Service.Get<TutorialService>().HasCompleteGachaTutorial() == false)
        {
            GameUtility.LaunchUnitDetailDisplay(unit, (object[] action) => {
                CompleteGachaTutorial();
            }, true, false);
        }
        else
        {
            if (m_displayUnitList.Count == 1)
            {
                GameUtility.LaunchUnitDetailDisplay(unit, null, true);
            }
            else
            {
                GameUtility.LaunchUnitDetailDisplay(unit, (object[] action) => {
                    ShowUnitDetail();
                }, false, true);
            }
        }
        // The shown unit is removed from the front, so the next call sees the following unit.
        m_displayUnitList.RemoveAt(0);
    }

    /// <summary>
    /// Guarded by the tutorial state, so it acts once; a second call, or one after the tutorial is
    /// done, does nothing.
    /// </summary>
    private void CompleteGachaTutorial()
    {
		if(Service.Get<TutorialService>().HasCompleteGachaTutorial() == false)
		{
			Service.Get<TutorialService>().CompleteGachaTutorial();
			Service.Get< HUDService >().EnableGachaTutorialNotification( false );
			Service.Get< HUDService >().OpenHUD( enable: true, hudType: HUDService.HUDType.Both );
            Service.Get< HUDService >().SetHUDTitle(Text.Get("HUD_FIGHT"));

			// FeatureUnlock
			Service.Get<HUDService>().Unlock("Tutorial");

			Service.Get<HUDService>().TriggerQuest();

            Service.Get< PopupService >().CloseAllPopups();
		}
    }

    /// <summary>
    /// Back first dismisses the confirmation panel if it's open. Only when it's closed and the
    /// gacha panel has finished sliding in does it return to the quest screen; otherwise the click
    /// is ignored.
    /// </summary>
    private void OnGachaBackButtonClicked(GameObject param)
    {
		if (m_confirmationPanel.activeSelf) {
            m_confirmationPanel.SetActive(false);
        }
		else if (m_gachaPanel.activeSelf && GUIMenuSlideExtension.IsSlideIn(m_gachaPanel)) {
			Service.Get< HUDService >().BackToQuest();
            Service.Get< PopupService >().CloseAllPopups();
        }
    }

    /// <summary>
    /// Fields are set before activation, then RefreshPanel redraws from them; the premium handler
    /// below does the same with the premium pair.
    /// </summary>
    private void OnSocialGachaButtonClicked(GameObject param)
    {
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_gachaType = GachaType.GachaTypeSocial;
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_singleGacha = m_socialSingleGacha;
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_multiGacha = m_socialMultiGacha;
        m_confirmationPanel.SetActive(true);
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().RefreshPanel();
    }

    private void OnPremiumGachaButtonClicked(GameObject param)
    {
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_gachaType = GachaType.GachaTypePremium;
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_singleGacha = m_premiumSingleGacha;
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().m_multiGacha = m_premiumMultiGacha;
        m_confirmationPanel.SetActive(true);
        m_confirmationPanel.GetComponent<GachaConfirmationPanel>().RefreshPanel();
    }

    /// <summary>
    /// param[0] is the GachaType and param[1] the gacha ID. While the gacha tutorial is incomplete
    /// both are ignored and the local tutorial pull runs instead.
    /// </summary>
    private void OnBuyGachaButtonClicked(object[] param)
    {
		if (Service.Get<TutorialService>().HasCompleteGachaTutorial()== false)
        {
            AnalyticsManager.trackFirstTimeUserGachaExperience( 3, "play_selected" );
            ActivateTutorialGachaAnimation();
        }
        else
        {
            // The network check runs before the polling popup is shown, so nothing is left waiting
            // on a request that isn't sent.
            if( EvbeDor.EvbeDorUtilities.IsNetworkNotAvailable() ) 
            {
                Service.Get< PopupService >().ShowNetworkUnAvailable();
                return;
            }

            GamePlayer gamePlayer = GameUtility.GetGamePlayer();

            GachaType type = (GachaType)param[0];
            int id = Convert.ToInt32(param[1]);

            UnityEngine.Debug.Log(string.Format("BUY GACHA: {0} ID: {1}", type, id));

            // Local affordability check only; DoGachaResponse checks and deducts again when the
            // server replies.
            if (checkCanBuyGacha(type, id))
            {
                Service.Get< PopupService >().ShowPolling();
                // Check if this is a promo
                if (type == GachaType.GachaTypePremium && FindGacha(GachaType.GachaTypePremium, id).IsPromo())
                {
                    Service.Get<EvbeDor.ServerService>().GetTime(id, GetTimeResponse);
                }
                else
                {
                    // Sends the player's has_dlc flag and current gacha_seq; DoGachaResponse
                    // increments gacha_seq only after a granted pull.
                    Service.Get<EvbeDor.ServerService>().DoGacha(id, gamePlayer.has_dlc, gamePlayer.gacha_seq, 0, DoGachaResponse);
                }
            }
            else
            {
                string buttonLabel = null;
                UnityEngine.Debug.Log(string.Format("Unable to buy gacha"));
                // Refused premium buys offer a route to the shop; refused social buys only show an
                // OK popup.
                if (type == GachaType.GachaTypePremium)
                {
                    buttonLabel = Text.Get("BUTTON_OK");
                    Service.Get< PopupService >().ShowGeneralPopup(
                        Text.Get("POPUP_GACHA_PURCHASE_FAILURE_TITLE"),
                        Text.Get("POPUP_GACHA_PURCHASE_FAILURE_NOT_ENOUGH_PREMIUM_CURRENCY"),
                        ErrorType.OtherErrors,
                        buttonLabel,
                        (object[] action) => {
                            Service.Get< PopupService >().CloseTopestPopup();
                            // When the device can't make purchases, an unavailable popup replaces
                            // the shop.
                            if (!AppstoreManager.CanMakePurchase())
                            {
                                Service.Get< PopupService >().ShowIAPUnavailable(null);
                            }
                            else
                            {
                                Service.Get< IAPService >().launchLocation = "gacha";
                                Service.Get< HUDService >().TriggerShop();
                                Service.Get< PopupService >().ShowShopPopup( ShopState.ShopStateIAPOnly , HUDHandler.HUDTabs.BuildTab );
                            }
                        },
                        Text.Get("BUTTON_CANCEL"),
                        (object[] action) => {
                            Service.Get< PopupService >().CloseTopestPopup();
                        }
                    );
                }
                else if (type == GachaType.GachaTypeSocial)
                {
                    buttonLabel = Text.Get("BUTTON_OK");
                    Service.Get< PopupService >().ShowGeneralPopup(
                        Text.Get("POPUP_GACHA_PURCHASE_FAILURE_TITLE"),
                        Text.Get("POPUP_GACHA_PURCHASE_FAILURE_NOT_ENOUGH_SOCIAL_CURRENCY"),
                        ErrorType.OtherErrors,
                        buttonLabel,
                        (object[] action) => {
                            Service.Get< PopupService >().CloseTopestPopup();
                        }
                    );
                }
            }
        }
    }

    /// <summary>
    /// param[0] is the HttpResponse and param[1] the gacha ID given to GetTime. The time is read
    /// from a "time" key in the JSON body; if there is no body or no key, nothing more happens
    /// beyond hiding the polling popup.
    /// </summary>
    public void GetTimeResponse(object[] param)
    {
        Service.Get< PopupService >().HidePolling();

        HttpResponse response = param[0] as HttpResponse;
        object timeObject = null;

        if (response.ResponseData != null)
        {
            Dictionary<string, object> p_data = JsonReader.Deserialize<Dictionary<string, object>>(response.ResponseData);
            p_data.TryGetValue("time", out timeObject);
        }

        if (timeObject != null)
        {
            double time = Convert.ToDouble(timeObject);
            int gachaID = (int)param[1];
            // Expiry is judged against the server time, not the device clock; a live promo goes on
            // to DoGacha like a regular buy.
            if (!FindGacha(GachaType.GachaTypePremium, gachaID).IsExpired(time))
            {
                Service.Get<EvbeDor.ServerService>().DoGacha(gachaID, GameUtility.GetGamePlayer().has_dlc, GameUtility.GetGamePlayer().gacha_seq, 0, DoGachaResponse);
            }
            else
            {
                // An expired promo shows a popup and sends no DoGacha request.
                Service.Get< PopupService >().ShowGeneralPopup(Text.Get("POPUP_GACHA_ERROR_EXPIRE_TITLE"),
                            Text.Get("POPUP_GACHA_ERROR_EXPIRE_DESCRIPTION"),
                            ErrorType.OtherErrors,
                            Text.Get("BUTTON_OK"), 
                            (object[] action) => { Service.Get< PopupService >().CloseTopestPopup(); });
            }
        }
    }

    /// <summary>
    /// The panel slides in whether or not the request succeeded; on failure the lists stay empty
    /// and the buttons receive null gachas.
    /// </summary>
    public void GetGachaDataResponse(object[] param)
    {
        Service.Get< PopupService >().HidePolling();

        EvbeDor.HttpResponse response = param[0] as EvbeDor.HttpResponse;
        if (response.IsSuccess())
        {
            UnityEngine.Debug.Log("GetGachaDataResponse success");
            UnityEngine.Debug.Log(response.GetDecodedResponse());
            // response.Time() becomes the reference time for promo expiry checks during loading.
            LoadGachaDataStringIntoObject(response.GetDecodedResponse(), response.Time());
        }
        else
        {
            UnityEngine.Debug.Log("GetGachaDataResponse failed");
        }

        GUIMenuSlideExtension.DoSlideIn(m_gachaPanel, 0.0f);
    }

    /// <summary>
    /// Shared by the server and tutorial paths; the tutorial passes no time, so the promo expiry
    /// check uses the default of 0.
    /// </summary>
    private void LoadGachaDataStringIntoObject(string data, long time = 0)
    {
        GetGachaDataResponse gachaResult = JsonReader.Deserialize<GetGachaDataResponse>(data);

        if (gachaResult.gacha_list != null)
        {
            foreach (KeyValuePair<string, Gacha> kvp in gachaResult.gacha_list)
            {
                Gacha gacha = kvp.Value;

                // Disabled entries are dropped before any other check.
                if (!gacha.IsEnabled)
                {
                    continue;
                }

                // if promo, check if it's expired
                if (gacha.IsPromo() && gacha.IsExpired(time))
                {
                    continue;
                }

                // add it to the corresponding list
                if (gacha.GachaDataID == (int)GachaType.GachaTypeSocial)
                {
                    m_socialGachaList.Add(gacha);
                }
                else if (gacha.GachaDataID == (int)GachaType.GachaTypePremium)
                {
                    m_premiumGachaList.Add(gacha);
                }
            }
        }

        // sort lists
        if (m_premiumGachaList.Count > 0)
        {
            // Ascending ID order lets AssignGachaObjects treat the last entry as the highest ID.
            m_premiumGachaList.Sort(new SortGachaByID());
        }

        if (m_socialGachaList.Count > 0)
        {
            m_socialGachaList.Sort(new SortGachaByID());
        }

        AssignGachaObjects();
    }

    /// <summary>
    /// On success the same decoded body is deserialized twice, once for the units array and once
    /// for the gacha_type object. Currency is deducted locally only when both are present and the
    /// player still has enough; otherwise a failure popup is shown and nothing is granted.
    /// </summary>
    public void DoGachaResponse(object[] param)
    {
        Service.Get< PopupService >().HidePolling();
        EvbeDor.HttpResponse response = param[0] as EvbeDor.HttpResponse;
        if (response.IsSuccess())
        {
            UnityEngine.Debug.Log("DoGachaResponse success");

            string decodedResponse = response.GetDecodedResponse();

            UnityEngine.Debug.Log(decodedResponse);

            DoGachaGetUnitResponse gachaUnitResult = JsonReader.Deserialize<DoGachaGetUnitResponse>(decodedResponse);
            DoGachaGetGachaDataResponse gachaDataResult = JsonReader.Deserialize<DoGachaGetGachaDataResponse>(decodedResponse);
            
            Gacha gacha = null;
            List<uint> units = null;

            GamePlayer gamePlayer = GameUtility.GetGamePlayer();

			bool shouldContinue = false;
            if (gachaUnitResult.units != null && gachaDataResult.gacha_type != null)
            {
                gacha = gachaDataResult.gacha_type;
                units = gachaUnitResult.units;
                if (gacha.GachaDataID == (int)GachaType.GachaTypePremium)
                {
                    // Checked again here because the balance may have changed between the buy
                    // click and the reply.
                    if (gamePlayer.isEnoughPremiumCurrency(gacha.PremiumCurrencyCost))
                    {
                        gamePlayer.premium_currency -= gacha.PremiumCurrencyCost;

                        shouldContinue = true;
                        AnalyticsManager.trackResourceSpending(TrackingConstants.SPEND_EVENT.PREMIUM_GACHA, TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, gacha.PremiumCurrencyCost, "prism_gacha", units.Count);
                    }
                }
                else if (gacha.GachaDataID == (int)GachaType.GachaTypeSocial)
                {
                    if (gamePlayer.isEnoughSocialCurrency(gacha.SocialCurrencyCost))
                    {
                        gamePlayer.social_currency -= gacha.SocialCurrencyCost;

                        shouldContinue = true;
                        AnalyticsManager.trackResourceSpending(TrackingConstants.SPEND_EVENT.SOCIAL_GACHA, TrackingConstants.RESOURCE_TYPE.SOCIAL_POINTS, gacha.SocialCurrencyCost, "ally_gacha", units.Count);
                    }
                }
            }

            // Activation is tracked whenever both parts came back, even when the deduction then
            // fails below.
            if (gacha != null && units != null)
            {
                AnalyticsManager.trackGachaActivate(gacha.GachaDataID == (int)GachaType.GachaTypePremium, gacha.BannerName, units.Count);
            }

            // need to open up another popup if the user doesn't have enough currency
            if (!shouldContinue)
            {
                Service.Get< PopupService >().ShowGeneralPopup(Text.Get("POPUP_GACHA_PURCHASE_FAILURE_TITLE"),
                                                          Text.Get("POPUP_GACHA_PURCHASE_FAILURE_DEDUCT_CURRENCY"),
                                                          ErrorType.OtherErrors,
                                                          Text.Get("BUTTON_OK"),
                                                          (object[] action) => { Service.Get< PopupService >().CloseTopestPopup(); });
                return;
            }

            // Advances once per granted pull; the new value goes with the next DoGacha request.
            gamePlayer.gacha_seq += 1;

            // Substitute ID used when an entry can't be parsed back from its string form.
            uint UNITID_ANKH = 7;     // default unit on error

            for (int i = 0; i < units.Count; i++)
            {
                uint unitID;
                bool result = uint.TryParse(units[i].ToString(), out unitID);
                Unit unit;

                if (result)
                {
                    // Each granted unit is added locked and queued for the reveal, in server
                    // order.
                    unit = gamePlayer.AddUnit(unitID, isLocked: true);

                    m_obtainedUnitList.Add(unit);
                }
                else
                {
                    unitID = UNITID_ANKH;

                    unit = gamePlayer.AddUnit(unitID, isLocked: true);

                    m_obtainedUnitList.Add(unit);
                }

                AnalyticsManager.trackUnit(unit.unit_id, unit.ID, TrackingConstants.AREA.GACHA, 1);
                AnalyticsManager.trackGachaReward(gacha.GachaDataID == (int)GachaType.GachaTypePremium, unit);

                // Marks the unit ID as possessed on the player.
                gamePlayer.SetPlayerUnitKnowledge(unitID, UnitKnowledgeType.Possess, true);
            }

            // Coin and social-currency rewards are applied after the units, and only when
            // positive.
            if (gacha.CoinsReward > 0)
            {
                gamePlayer.AddCoins(Convert.ToUInt32(gacha.CoinsReward));
            }

            if (gacha.SocialCurrencyReward > 0)
            {
                gamePlayer.social_currency += gacha.SocialCurrencyReward;
            }

            // Each entry adds eu.q copies of unit eu.i; for example q of 3 means three AddUnit
            // calls. These units aren't put in m_obtainedUnitList, so they don't appear in the
            // reveal.
            if (gacha.GachaExtraUnitsDictionary != null)
            {
                foreach (KeyValuePair<string, GachaExtraUnits> kvp in gacha.GachaExtraUnitsDictionary)
                {
                    GachaExtraUnits eu = kvp.Value;
                    uint unitID = eu.i;
                    int qty = eu.q;

                    for (int i = 0; i < qty; ++i)
                    {
                        gamePlayer.AddUnit(unitID, isLocked: true);
                    }
                }
            }

            // Flags the player as changed after all currency and unit updates.
            gamePlayer.IsDirty = true;

            Service.Get< HUDService >().RefreshHUD();
            // Redraws the confirmation panel with the player's new balance.
            m_confirmationPanel.GetComponent<GachaConfirmationPanel>().RefreshPanel();

            // The coroutine is started by name, with the animation type cast from the gacha's
            // GachaDataID.
            StartCoroutine("LoadNewUnits", (GachaType)gacha.GachaDataID);
        }
        else
        {
            UnityEngine.Debug.Log("DoGachaResponse failed");
            Service.Get< PopupService >().ShowGeneralPopup(Text.Get("POPUP_GACHA_PURCHASE_FAILURE_TITLE"),
                                                          Text.Get("POPUP_GACHA_PURCHASE_FAILURE_MESSAGE"),
                                                          ErrorType.OtherErrors,
                                                          Text.Get("BUTTON_OK"),
                                                          (object[] action) => { Service.Get< PopupService >().CloseTopestPopup(); });
        }
    }

    /// <summary>
    /// Feeds a fixed JSON payload through the same loader as the server path, with the default time
    /// of 0, and makes no server call.
    /// </summary>
    private void LoadTutorialGachaData()
    {
        string p_data = "{\"gacha_configs\":{\"elemental_rates\":{\"name\":\"Dark\"," +
                        "\"premium_unit_ids\":\"25;26;27\"," +
                        "\"social_unit_ids\":\"28;29;30\"," +
                        "\"element_id\":7," +
                        "\"id\":5," +
                        "\"rate_up_amount\":5}}," +
                        "\"gacha_list\":{" +
                        "\"11\":{\"bin\":\"\"," +
                        "\"e\":true," +
                        "\"sr\":0,\"ca\":1," +
                        "\"sp\":0," +
                        "\"dc\":5," +
                        "\"_nm\":\"Premium Gacha\"," +
                        "\"cr\":0," +
                        "\"_id\":11," +
                        "\"gi\":2}," +
                        "\"13\":{\"bin\":null," +
                        "\"e\":true," +
                        "\"sr\":0," +
                        "\"ca\":5," +
                        "\"sp\":0," +
                        "\"dc\":25," +
                        "\"_nm\":\"Multi Premium Gacha\"," +
                        "\"cr\":0," +
                        "\"_id\":13," +
                        "\"gi\":2}}}";

        LoadGachaDataStringIntoObject(p_data);
    }

    /// <summary>
    /// Tutorial pull with no server request. fakeUnits holds a single ID, so roll % 1 is always 0
    /// and that ID is picked. The first time, the ID is stored on the player and the unit is added;
    /// on later runs a locked Unit with ID 0 is built locally, so repeating the tutorial doesn't
    /// add a second copy.
    /// </summary>
    private void ActivateTutorialGachaAnimation()
    {
        // pick a random unitID for the first pull
        List<uint> fakeUnits = new List<uint>();
        fakeUnits.Add(33); // scout

        uint gachaUnitID = 0;
        Unit unit = null;

        // A tutorialGachaUnitID of 0 means no tutorial unit has been granted yet.
        if (GameUtility.GetGamePlayer().tutorialGachaUnitID == 0)
        {
            int roll = (int)UnityEngine.Mathf.Round(UnityEngine.Random.Range(0f, 100f));
            GameUtility.GetGamePlayer().tutorialGachaUnitID = gachaUnitID = fakeUnits[roll % fakeUnits.Count];
            GameUtility.GetGamePlayer().IsDirty = true;
            unit = GameUtility.GetGamePlayer().AddUnit(gachaUnitID, true);
        }
        else
        {
            gachaUnitID = GameUtility.GetGamePlayer().tutorialGachaUnitID;
            unit = new Unit();
            unit.ID = 0;
            unit.unit_id = gachaUnitID;
            unit.is_locked = true;
        }
        
        m_obtainedUnitList.Add(unit);

        GameUtility.GetGamePlayer().SetPlayerUnitKnowledge(gachaUnitID, UnitKnowledgeType.Possess, true);

        Service.Get< HUDService >().RefreshHUD();

        // Uses the premium animation and the same asset-loading coroutine as real pulls.
        StartCoroutine("LoadNewUnits", GachaType.GachaTypePremium);
    }

    /// <summary>
    /// Premium entries are split by CardAmount: exactly 1 goes to the single list, any other value
    /// to the multi list. Each list is scanned from the highest ID down, and the first promo wins;
    /// with no promo, the highest-ID entry is used. Example: singles with IDs 11, 20 (promo) and 30
    /// pick 20; with no promo they pick 30.
    /// </summary>
    private void AssignGachaObjects()
    {
        List<Gacha> premiumSingleList = new List<Gacha>();
        List<Gacha> premiumMultiList = new List<Gacha>();

        // sort the two different lists
        foreach (Gacha gacha in m_premiumGachaList)
        {
            if (gacha.CardAmount == 1)
            {
                premiumSingleList.Add(gacha);
            }
            else
            {
                premiumMultiList.Add(gacha);
            }
        }

        // find the premium gachas for both single and dual
        if (premiumSingleList.Count > 0)
        {
            // start searching backwards since lowest ID will be the base gacha
            for (int i = premiumSingleList.Count - 1; i >= 0; i--)
            {
                if (premiumSingleList[i].IsPromo())
                {
                    m_premiumSingleGacha = premiumSingleList[i];
                    break;
                }
            }

            // use the regular gacha if no special promo is found
            if (m_premiumSingleGacha == null)
            {
                m_premiumSingleGacha = premiumSingleList[premiumSingleList.Count - 1];
            }
        }

        if (premiumMultiList.Count > 0)
        {
            for (int i = premiumMultiList.Count - 1; i >= 0; i--)
            {
                if (premiumMultiList[i].IsPromo())
                {
                    m_premiumMultiGacha = premiumMultiList[i];
                    break;
                }
            }

            if (m_premiumMultiGacha == null)
            {
                m_premiumMultiGacha = premiumMultiList[premiumMultiList.Count - 1];
            }
        }

        // set the premium gacha banner from the single gacha
        if (m_premiumSingleGacha != null && m_premiumSingleGacha.bin != null && m_premiumSingleGacha.bin != string.Empty)
        {
            Service.Get<BannerAssetService>().SetBannerTexture(m_premiumGachaBannertexture, m_premiumSingleGacha.bin, "gacha", m_premiumSingleGacha.bin);
        }

        if (m_socialGachaList.Count > 0)
        {
            List<Gacha> socialSingleList = new List<Gacha>();
            List<Gacha> socialMultiList = new List<Gacha>();

            foreach (Gacha gacha in m_socialGachaList)
            {
                if (gacha.CardAmount == 1)
                {
                    socialSingleList.Add(gacha);
                }
                else
                {
                    socialMultiList.Add(gacha);
                }
            }

            // Sorting keeps each sub-list in ascending ID order for the backward scans below.
            if (socialSingleList.Count > 1)
            {
                socialSingleList.Sort(new SortGachaByID());
            }

            if (socialMultiList.Count > 1)
            {
                socialMultiList.Sort(new SortGachaByID());
            }

            for (int i = socialSingleList.Count - 1; i >= 0; i--)
            {
                if (socialSingleList[i].IsPromo())
                {
                    m_socialSingleGacha = socialSingleList[i];
                    break;
                }
            }

            // With no promo, the highest-ID single is used; it stays null if there are no social
            // singles.
            if (m_socialSingleGacha == null && socialSingleList.Count > 0)
            {
                m_socialSingleGacha = socialSingleList[socialSingleList.Count - 1];
            }

            // Social multi is chosen by affordability, not by promo: it's the highest-ID multi
            // whose cost is within the player's social currency at load time, and null if none is
            // affordable. Example: costs 100 (ID 3) and 500 (ID 4) with 300 currency pick ID 3.
            for (int i = socialMultiList.Count - 1; i >= 0; i--)
            {
                if (socialMultiList[i].SocialCurrencyCost <= GameUtility.GetGamePlayer().social_currency)
                {
                    m_socialMultiGacha = socialMultiList[i];
                    break;
                }
            }
        }

        // set the social gacha banner from the single gacha
        if (m_socialSingleGacha != null && m_socialSingleGacha.bin != null && m_socialSingleGacha.bin != string.Empty)
        {
            Service.Get< BannerAssetService >().SetBannerTexture(
                m_socialGachaBannerTexture, m_socialSingleGacha.bin, "gacha", m_socialSingleGacha.bin);
        }
    }

    /// <summary>
    /// Loads character, weapon and final setup for each obtained unit in turn, yielding on each
    /// step, and starts the reveal only after every unit is loaded.
    /// </summary>
    private IEnumerator LoadNewUnits(GachaType type)
    {
        UnitAssetService unitAssetService = Service.Get<UnitAssetService>();

        foreach (Unit unitToFinish in m_obtainedUnitList)
        {
            yield return unitAssetService.LoadCharacterForPlayer(unitToFinish.unit_id, () =>
            {
            });
            yield return unitAssetService.LoadWeaponForPlayer(unitToFinish.unit_id);
            yield return unitAssetService.FinalizeLoadingForPlayer(unitToFinish.unit_id);
        }
        PlayGachaAnimation(type);
    }
}

/// <summary>
/// Orders gachas by ascending ID, returning -1, 0 or 1; because List.Sort isn't stable, entries
/// with equal IDs may end up in either order.
/// </summary>
internal class SortGachaByID : IComparer<Gacha>
{
    public int Compare(Gacha lhs, Gacha rhs)
    {
        if (lhs.ID > rhs.ID)
        {
            return 1;
        }

        if (lhs.ID < rhs.ID)
        {
            return -1;
        }

        return 0;
    }
}

/// <summary>
/// Shape of the gacha-data JSON: gacha_list maps string keys to Gacha entries, and the loader uses
/// only the values.
/// </summary>
public sealed class GetGachaDataResponse
{
    public Dictionary<string, Gacha> gacha_list;
}

/// <summary>
/// The DoGacha reply is read into this type for its units array and separately into
/// DoGachaGetGachaDataResponse for gacha_type; field names must match the JSON keys for JsonReader
/// to fill them.
/// </summary>
public sealed class DoGachaGetUnitResponse
{
    public List<UInt32> units;
}

/// <summary>
/// Holds the gacha that was pulled, read from the same reply body as the units.
/// </summary>
public sealed class DoGachaGetGachaDataResponse
{
    public Gacha gacha_type;
}
