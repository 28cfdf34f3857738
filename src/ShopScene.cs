/*
 * Drives the shop screen: it picks which panel is visible, opens the in-app purchase and bundle
 * lists, and handles the purchase results. Awake takes the starting state from PopupService,
 * requests bundle data except in battle, and turns on one panel. The static events subscribed in
 * OnEnable send item clicks, product-list completion and purchase results into this class. The
 * shopState field is shared by all of these paths; it decides which panel the switch methods slide
 * in and what the back button does. Bundle purchases other than invites first fetch the server
 * time, and m_pendingBundle carries the clicked bundle to that response.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EvbeDor;
using JsonFx.Json;

using UnityExtensions;
using GameLayer = BH6Constants.GameLayer;

/// <summary>
/// Screen states kept in shopState. ShopStateIAPOnly and ShopStateInBattle are set by LaunchIAPOnly
/// and launchInBattle, or arrive through PopupService in Awake. Awake shows the item panel for both
/// of them.
/// </summary>
public enum ShopState {
    ShopStateMain,
    ShopStateIAP,
    ShopStateBundle,
    ShopStateInBattle,
    ShopStateIAPOnly,
    ShopStateHeroPower
}

/// <summary>
/// Each panel GameObject is switched on or off, or slid in or out, as shopState changes. There is
/// no scene loading between panels.
/// </summary>
public class ShopScene : MonoBehaviour {
    public GameObject Shop;
    
    public GameObject ItemPanel;
    public GameObject IAPPanel;
    public GameObject BundlePanel;
    public GameObject HeroPowerPanel;
    /// <summary>
    /// Holds the bundle between its purchase click and GetTimeResponse. A second click before the
    /// time response arrives replaces it. Both purchase callbacks clear it.
    /// </summary>
    private BundleObject m_pendingBundle;
    /// <summary>
    /// Badge that mirrors ShopService.m_eventTriggeredBundleAvailable. It starts hidden in Awake
    /// and is refreshed after the bundle data response and after a successful bundle purchase.
    /// </summary>
    public GameObject NewEventTriggerBundleNotificationObject;

    public GameObject m_background;
    public GameObject m_fred;

    [SerializeField]
    private GameObject BackButton;

    [SerializeField]
    private UILabel IAPTitleLabel;
    [SerializeField]
    private UILabel BundleTitleLabel;
    
    /// <summary>
    /// Read by the back button, the switch methods and the IAP success popup. The switch methods
    /// change it together with the panel animations, so the two stay in step.
    /// </summary>
    public ShopState shopState;
    
    [SerializeField]
    private UILabel      m_iapButtonLabel;
    [SerializeField]
    private UILabel      m_bundleButtonLabel;
    [SerializeField]
    private UILabel      m_heroPowerButtonLabel;
    [SerializeField]
    private UILabel      m_restoreEnergyButtonLabel;
    [SerializeField]
    private UILabel      m_buyInventoryCapacityButtonLabel;
    [SerializeField]
    private UILabel      m_buyFriendCapacityButtonLabel;
    
    /// <summary>
    /// The scroll offsets of the IAP, bundle and hero power lists are reset only when the shop
    /// returns to the main list, and only for panels that are active at that moment.
    /// </summary>
    [SerializeField]
    private UIDraggablePanel m_dragIAP;
    
    [SerializeField]
    private UIDraggablePanel m_dragBundle;
    
    [SerializeField]
    private UIDraggablePanel m_dragHeroPower;
    
    private ShopService m_shop_service;

    private bool m_isBundleSetup = false;
    /// <summary>
    /// Tab the HUD returns to when the back button is pressed in ShopStateIAPOnly.
    /// </summary>
    private HUDHandler.HUDTabs m_prevTab;


    /// <summary>
    /// The handlers are attached to static events. Each subscription is paired with a removal in
    /// OnDisable; without it, a disabled or destroyed shop would keep receiving clicks and purchase
    /// results.
    /// </summary>
    void OnEnable () {
        ShopItemObject.OnShopItemObjectClicked += OnShopItemClicked;
        IAPItemObject.OnIAPItemObjectClicked += OnIAPItemClicked;
        BundleItemObject.OnBundleItemPurchaseButtonClicked += OnBundleItemPurchaseButtonClicked;
        BundleItemObject.OnBundleItemInfoButtonclicked += OnBundleItemInfoButtonclicked;

        // Finishing the product list load rebuilds the IAP grid through the object[] overload of
        // SetupIAPPanel.
        IAPService.OnProductListLoadCompleted += SetupIAPPanel;
        IAPService.OnPurchaseDone += IAPPurchaseDone;
        // An IAP list request raised from ShopService runs the same network check and load as the
        // in-shop purchase flow.
        ShopService.OnIAPListOpen += StartCheckIsDownloadingIAPData;
    }

    void OnDisable () {
        ShopItemObject.OnShopItemObjectClicked -= OnShopItemClicked;
        IAPItemObject.OnIAPItemObjectClicked -= OnIAPItemClicked;
        BundleItemObject.OnBundleItemPurchaseButtonClicked -= OnBundleItemPurchaseButtonClicked;
        BundleItemObject.OnBundleItemInfoButtonclicked -= OnBundleItemInfoButtonclicked;
        
        IAPService.OnProductListLoadCompleted -= SetupIAPPanel;
        IAPService.OnPurchaseDone -= IAPPurchaseDone;
        ShopService.OnIAPListOpen -= StartCheckIsDownloadingIAPData;
    }

    private void Awake() {
        
        AnalyticsManager.trackViewCount("SHOP_SCENE");
        NewEventTriggerBundleNotificationObject.SetActive(false);
        
        // Cached for the energy and capacity buttons and for reading the event-bundle availability
        // flag.
        m_shop_service = EvbeDor.Service.Get<ShopService>();

        shopState = EvbeDor.Service.Get<PopupService>().m_shopState;

        // When bundle data is not requested, the badge stays hidden unless a later bundle purchase
        // success turns it on.
        if( shopState != ShopState.ShopStateInBattle ) {
            //only call if the shopstate isn't switching to In Battle
            m_shop_service.GetBundleData(OnGetBundleDataResponse);
        }

        Debug.LogWarning("Starting Shop Scene");
        m_iapButtonLabel.text                  = Text.Get("SHOP_MAIN_LIST_IAP");
        m_bundleButtonLabel.text               = Text.Get("SHOP_MAIN_LIST_BUNDLE");
        m_heroPowerButtonLabel.text            = Text.Get("SHOP_MAIN_LIST_HEROPOWER");
        m_restoreEnergyButtonLabel.text        = Text.Get("SHOP_MAIN_LIST_ENERGY");
        m_buyInventoryCapacityButtonLabel.text = Text.Get("SHOP_MAIN_LIST_INVENTORY");
        m_buyFriendCapacityButtonLabel.text    = Text.Get("SHOP_MAIN_LIST_FRIEND");
        IAPTitleLabel.text = Text.Get("SHOP_IAP_TITLE");
        BundleTitleLabel.text = Text.Get("SHOP_BUNDLE_TITLE");
        // One panel is turned on per state. ShopStateIAPOnly and ShopStateInBattle fall into the
        // last branch, which shows the item list; LaunchIAPOnly or launchInBattle then swaps in
        // the IAP panel.
        if(shopState == ShopState.ShopStateMain)
        {
            BackButton.SetActive(false);
            ItemPanel.SetActive(true);
            IAPPanel.SetActive(false);
            BundlePanel.SetActive(false);
            HeroPowerPanel.SetActive(false);
        }
        else if ( shopState == ShopState.ShopStateIAP)
        {
            BackButton.SetActive(true);
            ItemPanel.SetActive(false);
            IAPPanel.SetActive(true);
            BundlePanel.SetActive(false);
            HeroPowerPanel.SetActive(false);
        }
        else if ( shopState == ShopState.ShopStateBundle)
        {
            BackButton.SetActive(true);
            ItemPanel.SetActive(false);
            IAPPanel.SetActive(false);
            BundlePanel.SetActive(true);
            HeroPowerPanel.SetActive(false);
        }
        else if ( shopState == ShopState.ShopStateHeroPower)
        {
            BackButton.SetActive(true);
            ItemPanel.SetActive(false);
            IAPPanel.SetActive(false);
            BundlePanel.SetActive(false);
            HeroPowerPanel.SetActive(true);
        }
        else 
        {
            BackButton.SetActive(false);
            ItemPanel.SetActive(true);
            IAPPanel.SetActive(false);
            BundlePanel.SetActive(false);
            HeroPowerPanel.SetActive(false);
        }
        
    }

    /// <summary>
    /// Opens the shop straight on the IAP list. When prices finish loading,
    /// CheckIsDownloadingIAPData calls SwitchToIAPList. In ShopStateIAPOnly that call slides the
    /// item list out and the back button in, and it keeps the state, so a later back press leaves
    /// the shop for prevTab.
    /// </summary>
    public void LaunchIAPOnly(HUDHandler.HUDTabs prevTab = HUDHandler.HUDTabs.QUEST)
    {
        AnalyticsManager.trackViewCount("DIAMOND_PAGE");
        shopState = ShopState.ShopStateIAPOnly;
        m_prevTab = prevTab;
        
        ItemPanel.SetActive(false);
        IAPPanel.SetActive(true);
        BundlePanel.SetActive(false);
        
        Service.Get<IAPService>().LoadProductList();
        // The coroutine is started by its name as a string, so renaming CheckIsDownloadingIAPData
        // would break this call without a compile error.
        StartCoroutine("CheckIsDownloadingIAPData");
        
        // request to send items from unsent list
        if(Service.Get<IAPService>().hasUnsentItems())
            Service.Get<IAPService>().sendNextInUnsent();
    }
    
    /// <summary>
    /// Opens the IAP list over a battle and hides the shop background. When prices finish loading,
    /// SwitchToIAPList reaches its last branch and changes shopState from ShopStateInBattle to
    /// ShopStateIAP.
    /// </summary>
    public void launchInBattle()
    {
        m_background.SetActive(false);
        
        AnalyticsManager.trackViewCount("DIAMOND_PAGE");
        
        shopState = ShopState.ShopStateInBattle;
        
        ItemPanel.SetActive(false);
        IAPPanel.SetActive(true);
        BundlePanel.SetActive(false);
        
        Service.Get<IAPService>().LoadProductList();
        StartCoroutine("CheckIsDownloadingIAPData");
        
        // request to send items from unsent list
        if(Service.Get<IAPService>().hasUnsentItems())
            Service.Get<IAPService>().sendNextInUnsent();
    }

    /// <summary>
    /// Takes params object[] so it can be called with no arguments from CheckIsDownloadingIAPData.
    /// Coming from ShopStateBundle or ShopStateHeroPower, it slides that panel out and keeps the
    /// back button already shown. In ShopStateIAPOnly the state is left as it is. In ShopStateIAP
    /// nothing happens.
    /// </summary>
    private void SwitchToIAPList(params object[] objects)
    {
        if( shopState == ShopState.ShopStateIAPOnly ) {
            ItemPanel.DoSlideOut(0.0f);
            
            BackButton.DoSlideIn();
            IAPPanel.DoSlideIn();
        }
        else if (shopState == ShopState.ShopStateBundle) {
            BundlePanel.DoSlideOut(0.0f);
            
            IAPPanel.DoSlideIn();
            shopState = ShopState.ShopStateIAP;
        }
        else if (shopState == ShopState.ShopStateHeroPower) {
            HeroPowerPanel.DoSlideOut(0.0f);
            
            IAPPanel.DoSlideIn();
            shopState = ShopState.ShopStateIAP;
        }
        else if (shopState != ShopState.ShopStateIAP) {
            ItemPanel.DoSlideOut(0.0f);
            
            BackButton.DoSlideIn();
            IAPPanel.DoSlideIn();
            shopState = ShopState.ShopStateIAP;
        }
    }
    
    /// <summary>
    /// Does nothing when shopState is already ShopStateMain. Otherwise it slides every secondary
    /// panel and the back button out, whichever one was visible, then slides the item list in.
    /// </summary>
    public void SwitchToMainList()
    {
        // clear the purchase origin
        Service.Get<IAPService>().launchLocation = "shop";

        if (shopState != ShopState.ShopStateMain) {
            // Scroll positions are reset before the slide-out, so the list starts at its top the
            // next time it opens.
            if(IAPPanel.activeSelf) {
                m_dragIAP.ResetPosition();
            }
            
            if( BundlePanel.activeSelf ) {
                m_dragBundle.ResetPosition();
            }
            
            if( HeroPowerPanel.activeSelf ) {
                m_dragHeroPower.ResetPosition();
            }
            
            BackButton.DoSlideOut(0.0f);
            IAPPanel.DoSlideOut(0.0f);
            BundlePanel.DoSlideOut(0.0f);
            HeroPowerPanel.DoSlideOut(0.0f);
            
            ItemPanel.DoSlideIn();
            
            shopState = ShopState.ShopStateMain;
        }
    }

    private void SwitchToBundleList()
    {
        // The guard turns repeated calls into no-ops, so the slide animations are not restarted.
        if ( shopState != ShopState.ShopStateBundle) {
            ItemPanel.DoSlideOut(0.0f);
            
            BackButton.DoSlideIn();
            BundlePanel.DoSlideIn();
            shopState = ShopState.ShopStateBundle;
        }
    }

    private void SwitchToHeroPowerList()
    {
        if ( shopState != ShopState.ShopStateHeroPower ) {
            ItemPanel.DoSlideOut(0.0f);

            BackButton.DoSlideIn();
            HeroPowerPanel.DoSlideIn();

            shopState = ShopState.ShopStateHeroPower;
        }
    }
      
    /// <summary>
    /// param[0] carries the button as an int and is cast to ShopItemObjectType. Values outside the
    /// enum reach the default branch.
    /// </summary>
    public void OnShopItemClicked(object[] param) {
        ShopItemObjectType button = (ShopItemObjectType)(int)param[0];
        switch (button) {
            case ShopItemObjectType.ShopButtonIAP: {
                Debug.Log ("DEBUG_SHOP: IAP button has been pressed");
                
                // The network check comes before the store check, so an offline device shows the
                // network popup even when purchases are disabled.
                if( EvbeDorUtilities.IsNetworkNotAvailable() ) {
                    EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
                    return;
                }

                if (!AppstoreManager.CanMakePurchase()) {
                    Service.Get<PopupService>().ShowIAPUnavailable(null);
                    return;
                }

                // this calls Event OnProductListLoadCompleted handled by SetupIAPPanel after data received
                Service.Get<IAPService>().LoadProductList();
                // The IAP panel is not shown here. The coroutine waits for localized prices and
                // then builds the grid and switches to the list.
                StartCoroutine("CheckIsDownloadingIAPData");
                
                // request to send items from unsent list
                if(Service.Get<IAPService>().hasUnsentItems())
                    Service.Get<IAPService>().sendNextInUnsent();
                
                AnalyticsManager.trackViewCount("DIAMOND_PAGE");
                break;
            }
            case ShopItemObjectType.ShopButtonBundle: {
                Debug.Log("DEBUG_SHOP: Bundle button has been pressed");
                // A DLC check runs only when the network is available. If it returns true, the
                // rest of this case is skipped, including the view tracking.
                if( EvbeDorUtilities.IsNetworkNotAvailable() == false ) {
                    if( GameUtility.CheckForDLC() )
                        return;
                }

                // The no-bundle popup appears only when the list is empty and no event-bundle
                // fetch is running. While a fetch runs, the coroutine waits for it and decides
                // afterwards.
                if( EvbeDor.Service.Get<ShopService>().BundleList.Count == 0 
                    && !EvbeDor.Service.Get<ShopService>().IsGettingEventBundleData) {

                    PopupService ps = Service.Get<PopupService>();
                    string btnOkText = Text.Get("BUTTON_OK");
                    ps.ShowGeneralPopup(
                            Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_TITLE"),
                            Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_DESCRIPTION"),
                            ErrorType.OtherErrors,
                            btnOkText,
                            (action) => {
                                EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                            },
                            string.Empty);
                }
                else {
                    StartCoroutine("CheckIsDownloadingEventBundleData");
                }

                AnalyticsManager.trackViewCount("BUNDLES_PAGE");
                break;
            }
            case ShopItemObjectType.ShopButtonEnergy: {
                Debug.Log("DEBUG_SHOP: Restore energy button has been pressed");
                // Energy and capacity purchases are handed to ShopService with an empty string
                // argument. No panel changes here.
                m_shop_service.OnShopButtonEnergy(string.Empty);
                break;
            }
            case ShopItemObjectType.ShopButtonHeroPower: {
                Debug.Log("DEBUG_SHOP: Hero power button has been pressed");
                SwitchToHeroPowerList();
                break;
            }
            case ShopItemObjectType.ShopButtonIncreaseUnitInventoryCapacity: {
                Debug.Log("DEBUG_SHOP: Increase team capacity button has been pressed");
                m_shop_service.ShopButtonIncreaseUnitInventoryCapacity(string.Empty);
                break;
            }
            case ShopItemObjectType.ShopButtonIncreaseFriendCapacity: {
                Debug.Log("DEBUG_SHOP: Increase friend capacity button has been pressed " + 
                    GameUtility.GetGamePlayer().GetTotalUnitInventoryCapacityCap());
                m_shop_service.ShopButtonIncreaseFriendCapacity(string.Empty);
                break;
            }
            default: {
                Debug.Log("DEBUG_SHOP: Unknown button has been pressed");
                break;
            }
        }
    }
    
    /// <summary>
    /// The argument is not read. In ShopStateInBattle no branch matches, so pressing back does
    /// nothing.
    /// </summary>
    public void OnShopBackButtonClicked(GameObject param = null) {
        Debug.Log ("DEBUG_SHOP: Back Button has been pressed " + shopState);
        
        // From the main list, back closes the shop popup and returns to the quest view.
        if( shopState == ShopState.ShopStateMain ) {
            EvbeDor.Service.Get<HUDService>().BackToQuest();
            Service.Get<PopupService>().CloseTopestPopup(false);
        }
        else if(shopState == ShopState.ShopStateIAP 
                || shopState == ShopState.ShopStateBundle 
                || shopState == ShopState.ShopStateHeroPower ) {
            Debug.Log ("Switching back to main list!");
            SwitchToMainList();
        }
        else if (shopState == ShopState.ShopStateIAPOnly) {
            // leave shop and go back to whatever HUDHandler state we were in before we opened it
            Service.Get<PopupService>().CloseTopestPopup(false);
            Service.Get<HUDService>().ChangeTab(m_prevTab);
        }
    }
    
    /// <summary>
    /// param[0] is the store product id. An id that IAPService does not know is ignored without any
    /// popup.
    /// </summary>
    private void OnIAPItemClicked(object[] param)
    {
        if( EvbeDorUtilities.IsNetworkNotAvailable() ) {
            EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            return;
        }

        string productId = (string)param[0];

        AppstoreItem product = Service.Get<IAPService>().getItemWithProductID(productId);
        if(product != null) {
            Debug.Log("AttemptToPurchaseIAP");

            // The polling overlay stays up until IAPPurchaseDone hides it.
            Service.Get<PopupService>().ShowPolling();
            Service.Get<IAPService>().BuyProduct(product);
        }
    }

    /// <summary>
    /// Invite bundles are bought at once with time 0. Other bundles first ask the server for the
    /// time, so the bundle is parked in m_pendingBundle until GetTimeResponse uses it.
    /// </summary>
    private void OnBundleItemPurchaseButtonClicked(object[] param) {
        BundleObject bundleObject = (BundleObject)param[0];

        // Invite bundles skip the network check and the time request, and they are bought with a
        // time of 0.
        if (bundleObject.Type != BundleType.Invite) {
            if (EvbeDorUtilities.IsNetworkNotAvailable()) {
                EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            }
            else {
                EvbeDor.Service.Get<PopupService>().ShowPolling();
                // The bundle is stored before the request so GetTimeResponse can read it when the
                // server answers.
                m_pendingBundle = bundleObject;
                EvbeDor.Service.Get<ServerService>().GetTime(0, GetTimeResponse);
            }
        }
        else {
            EvbeDor.Service.Get<ShopService>().PurchaseBundle(bundleObject, 0, OnPurchaseBundleSuccess, OnPurchaseBundleFailure);
        }
    }
    
    void OnBundleItemInfoButtonclicked(object[] param) {
        BundleObject bundleObject = (BundleObject)param[0];

        // The bundle is passed as the coroutine argument of the string-named start.
        StartCoroutine("LoadUnitThumbnailsForBundlePopup", bundleObject);
    }

    /// <summary>
    /// Waits one frame at a time until every unit asset of the bundle reports as loaded. If one
    /// never loads, the preview never appears. The gacha data is set before the preview popup is
    /// opened.
    /// </summary>
    IEnumerator LoadUnitThumbnailsForBundlePopup(BundleObject bundleObject) {
        UnitAssetService unitAssetService = EvbeDor.Service.Get<UnitAssetService>();
        foreach(uint id in bundleObject.UnitAssets){
            while(unitAssetService.IsCharacterIdLoaded(id) == false) {
                yield return null;
            }
        }
        EvbeDor.Service.Get<GachaService>().BundleData = bundleObject.Gacha;
        EvbeDor.Service.Get<PopupService>().ShowBundlePreviewNoBackground(bundleObject.UnitAssets);
    }
    
    private void ClosePopup()
    {
        Service.Get<PopupService>().CloseTopestPopup(false);
    }
    
    /// <summary>
    /// param[0] is the success flag. On success param[1] is the IAPObject; on failure it is the
    /// response string.
    /// </summary>
    private void IAPPurchaseDone(object[] param) {
        Service.Get<PopupService>().HidePolling();

        bool isSuccess = (bool)param[0];
        
        if (isSuccess) {
            IAPObject iapObject = (IAPObject)param[1];

            // The purchased amount is added to the local premium currency and the player is marked
            // dirty. For example, a balance of 500 plus an Amount of 120 becomes 620.
            int iapAmount = iapObject.Amount;
            
            GamePlayer gamePlayer = GameUtility.GetGamePlayer();
            gamePlayer.premium_currency += iapAmount;
            gamePlayer.IsDirty = true;
            
            Service.Get<HUDService>().RefreshHUD();
            
            Service.Get<PopupService>().ShowShopSuccessPopup(ShopConfirmationType.IAP, iapAmount, (action) => {
                // In battle the OK button closes two popups, otherwise one.
                if (shopState == ShopState.ShopStateInBattle) {
                    Service.Get<PopupService>().CloseTopestPopup(false);
                }
                Service.Get<PopupService>().CloseTopestPopup(false);
            });
        }
        else {
            string responseData = (string)param[1];
            
            // A failure with a null or empty response only hides polling and shows no popup.
            if (!string.IsNullOrEmpty(responseData)) {
                Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_SHOP_PURCHASE_IAP_FAIL_TITLE"),
                                                       Text.Get("POPUP_SHOP_PURCHASE_IAP_FAIL_DESCRIPTION"),
                                                       ErrorType.OtherErrors,
                                                       Text.Get("BUTTON_OK"),
                                                       (action) => {
                                                            Service.Get<PopupService>().CloseTopestPopup(false);
                                                        });
            }
        }
    }

    /// <summary>
    /// param[0] is the bought bundle. The remaining premium currency shown in the message is read
    /// from the player as it stands, and it is not changed here.
    /// </summary>
    public void OnPurchaseBundleSuccess(object[] param) {
        BundleObject bundleObject = (BundleObject) param[0];
        GamePlayer gamePlayer = GameUtility.GetGamePlayer();
        string itemName = Text.Get(bundleObject.Name);
        int cost = bundleObject.Cost;
        int remainingPremiumCurrency = gamePlayer.premium_currency;
        Service.Get<HUDService>().RefreshHUD();
        // Event-triggered bundle availability can change after a purchase, so the badge is
        // refreshed from ShopService.
        if (NewEventTriggerBundleNotificationObject != null) {
            if (m_shop_service.m_eventTriggeredBundleAvailable) {
                NewEventTriggerBundleNotificationObject.SetActive(true);
            }
            else {
                NewEventTriggerBundleNotificationObject.SetActive(false);
            }
        }
        Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_SUCCESS_TITLE"),
                                               string.Format(Text.Get("POPUP_SHOP_BUNDLE_PURHCASE_SUCCESS_MESSAGE"), itemName, cost, remainingPremiumCurrency),
                                               ErrorType.OtherErrors,
                                               Text.Get("BUTTON_OK"),
                                               (action) => {
                                                    Service.Get<PopupService>().CloseTopestPopup(false);
                                                    // Once the success popup closes, an empty bundle
                                                    // list leads back to the main list.
                                                    CheckIsBundleListEmpty();
        });

        // Runs right away, while the popup is open, to drop bundles that are now over their limit
        // or expired.
        StartCoroutine("RefreshBundlePanel");

        // reset bundle object
        if (m_pendingBundle != null) {
            m_pendingBundle = null;
        }
    }

    /// <summary>
    /// param[0] is the bundle and param[1] is the failure reason as an int.
    /// </summary>
    public void OnPurchaseBundleFailure(object[] param) {
        BundleObject bundleObject = (BundleObject)param[0];
        ShopPurchaseFailureType failureReason = (ShopPurchaseFailureType)(int)param[1];

        if (failureReason == ShopPurchaseFailureType.ItemExpired) {
            Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_FAILURE_TITLE"),
                                                   Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_FAILURE_MESSAGE_EXPIRE"),
                                                   ErrorType.OtherErrors,
                                                   Text.Get("BUTTON_OK"),
                                                   (action) => {
                                                        Service.Get<PopupService>().CloseTopestPopup(false);
            });
        }
        else if (failureReason == ShopPurchaseFailureType.NotEnoughPremiumCurrency) {
            GamePlayer gamePlayer = GameUtility.GetGamePlayer();
            int cost = bundleObject.Cost;
            int missingPremiumCurrency = cost - gamePlayer.premium_currency;

            // The message shows the player's current premium currency. For example, a cost of 300
            // with 120 owned shows 120.
            string msg = String.Format(Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_FAILURE_MESSAGE_NOT_ENOUGH_PREMIUM_CURRENCY"),
                                       gamePlayer.premium_currency);

            string noButtonLabel = Text.Get("BUTTON_NO");
            
            GalnovoAction noButtonPressedDelegate = new GalnovoAction((action) => {
                Service.Get<PopupService>().CloseTopestPopup(false);
            });

            // The affirmative button, labeled with BUTTON_OK, closes the popup and, if purchases
            // are allowed, starts the IAP list load with its own network check.
            GalnovoAction btnActionYes = (action) => {
                Service.Get<PopupService>().CloseTopestPopup(false);
                if (!AppstoreManager.CanMakePurchase()) {
                    Service.Get<PopupService>().ShowIAPUnavailable(null);
                    return;
                }
                StartCheckIsDownloadingIAPData(null);
            };

            Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_FAILURE_TITLE"),
                                                   msg,
                                                   ErrorType.OtherErrors,
                                                   Text.Get("BUTTON_OK"),
                                                   btnActionYes,
                                                   noButtonLabel, 
                                                   noButtonPressedDelegate);
        }
        else {
            // Any other failure reason shows the failure title with an empty message.
            Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_SHOP_BUNDLE_PURCHASE_FAILURE_TITLE"),
                                                   string.Empty,
                                                   ErrorType.OtherErrors,
                                                   Text.Get("BUTTON_OK"),
                                                   (action) => {
                                                        Service.Get<PopupService>().CloseTopestPopup(false);
            });
        }

        // reset bundle object
        if (m_pendingBundle != null) {
            m_pendingBundle = null;
        }
    }

    private void SetupHeroPowerPanel(object[] param) {
    }

    private void SetupIAPPanel(object[] param) {
        // Runs the rebuild coroutine through StartTask. Called by the product-list event and by
        // CheckIsDownloadingIAPData.
        this.StartTask(SetupIAPPanel());
    }

    private IEnumerator SetupIAPPanel() {
        //destroy all old children
        Transform IAPGrid = IAPPanel.transform.Find("Mid/ScrollPanel/Grid");
        foreach(Transform child in IAPGrid) {
            GameObject.Destroy(child.gameObject);
        }
        
        // Unity defers Destroy to the end of the frame. Waiting here keeps the old items from
        // being laid out together with the new ones.
        yield return new WaitForEndOfFrame();
        
        List<IAPObject> IAPObjectList = Service.Get<IAPService>().IAPObjectList;
        
        //repopulate grid
        foreach(IAPObject obj in IAPObjectList) {
            GameObject IAPItem = NGUITools.AddChild(IAPGrid.gameObject, Resources.Load("Shop/IAPItem") as GameObject);
            AppstoreItem item = Service.Get<IAPService>().getItemWithProductID(obj.ProductID);

            // Populate the Name, Price, and ProductId objects
            // initialize this from AppstoreProduct if valid, otherwise fallback to stored IAPObject values
            if(item != null) {    // get localized data from our store
                IAPItem.GetComponent<IAPItemObject>().m_labelName.text = item.localizedTitle;
                IAPItem.GetComponent<IAPItemObject>().m_labelPrice.text = item.localizedPriceString;
                IAPItem.GetComponent<IAPItemObject>().m_productId = obj.ProductID;
            }
            else {  // fallback to stored english data
                IAPItem.GetComponent<IAPItemObject>().m_labelName.text = obj.Name;
                IAPItem.GetComponent<IAPItemObject>().m_labelPrice.text = obj.Price;
                IAPItem.GetComponent<IAPItemObject>().m_productId = obj.ProductID;
            }
        // Applies the item's own layer to all of its children, so the new item and its subtree
        // share one layer.
        GameUtility.SetLayerRecursively(IAPItem, (GameLayer)IAPItem.layer);
        }

        // Lays out the new children after all of them have been added.
        IAPGrid.GetComponent<UIGrid>().Reposition();
        
        Debug.Log ("Product List Load Complete");
    }
    
    private IEnumerator SetupBundlePanel() {
        Transform bundleGrid = BundlePanel.transform.Find("Mid/ScrollPanel/Grid");
        foreach(Transform child in bundleGrid.gameObject.transform) {
            GameObject.Destroy(child.gameObject);
        }
        
        yield return new WaitForEndOfFrame();

        List<BundleObject> bundleList = EvbeDor.Service.Get<ShopService>().BundleList;

        foreach(BundleObject obj in bundleList) {
            // Event-triggered bundles are listed only while their trigger condition is fulfilled.
            // Other bundles are always added.
            if (obj.IsEventTriggered && obj.CheckIsTriggerConditionFulfilled() == false) {
                continue;
            }
            GameObject bundleItem = NGUITools.AddChild(bundleGrid.gameObject, 
                Resources.Load("Shop/BundleItem") as GameObject);
            bundleItem.GetComponent<BundleItemObject>().m_bundleObject = obj;
        }

        bundleGrid.gameObject.GetComponent<UIGrid>().Reposition();

        // reload thumbnails if we end up needing to move the sprites after Reposition
        foreach(Transform child in bundleGrid.gameObject.transform) {
            child.gameObject.GetComponent<BundleItemObject>().Refresh();
        }

        // Waits one frame after the refresh and layout, then scrolls the list back to its start.
        yield return null;
        BundlePanel.transform.Find("Mid/ScrollPanel").gameObject.GetComponent<UIDraggablePanel>().ResetPosition ();
    }
    
    /// <summary>
    /// Runs after a bundle purchase. It removes grid items whose bundle is over its purchase limit
    /// or expired, then lays out the grid again.
    /// </summary>
    private IEnumerator RefreshBundlePanel() {
        BundlePanel.transform.Find("Mid/ScrollPanel").gameObject.GetComponent<UIDraggablePanel>().ResetPosition ();
        
        Transform bundleGrid = BundlePanel.transform.Find("Mid/ScrollPanel/Grid");
        if (bundleGrid.childCount > 0) {
            // remove bundle items that are over the purchase limit
            foreach (Transform child in bundleGrid) {
                BundleObject bundleObject = child.gameObject.GetComponent<BundleItemObject>().m_bundleObject;
                if (bundleObject.IsOverPurchaseLimit() || bundleObject.IsExpire()) {
                    GameObject.Destroy(child.gameObject);
                }
            }
            
            yield return new WaitForEndOfFrame();
            
            // refresh the panel
            bundleGrid.gameObject.GetComponent<UIGrid>().Reposition();
        }

        // The scroll position is reset again after the layout, because the layout can change the
        // content size.
        yield return new WaitForEndOfFrame();
        BundlePanel.transform.Find("Mid/ScrollPanel").gameObject.GetComponent<UIDraggablePanel>().ResetPosition ();
        yield return null;
    }

    /// <summary>
    /// Called after a bundle purchase success popup closes. It shows the no-bundle popup, whose OK
    /// button returns to the main list.
    /// </summary>
    private void CheckIsBundleListEmpty() {
        if (Service.Get<ShopService>().IsBundleListEmpty()) {
            PopupService ps = Service.Get<PopupService>();
            string btnOkText = Text.Get("BUTTON_OK");
            ps.ShowGeneralPopup(Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_TITLE"),
                        Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_DESCRIPTION"),
                        ErrorType.OtherErrors,
                        btnOkText,
                        (action) => { 
                            Service.Get<PopupService>().CloseTopestPopup(false);
                            SwitchToMainList();
            });
        }
    }

    /// <summary>
    /// When the response has no data or no "time" key, polling is hidden but no purchase is made
    /// and no popup is shown. m_pendingBundle then stays set.
    /// </summary>
    private void GetTimeResponse(object[] param) {
        Service.Get<PopupService>().HidePolling();

        // The time is read from the JSON object under the key "time".
        HttpResponse response = param[0] as HttpResponse;
        object o = null;
        if (response.ResponseData != null) {
            Dictionary<string,object> responseDic = JsonReader.Deserialize<Dictionary<string,object>>(response.ResponseData);
            responseDic.TryGetValue("time", out o);
        }

        if (o != null) {
            // Convert.ToInt64 accepts whichever numeric type the JSON reader produced for the
            // value.
            long time = Convert.ToInt64(o);
            Service.Get<ShopService>().PurchaseBundle(m_pendingBundle, time, OnPurchaseBundleSuccess, OnPurchaseBundleFailure);
        }
    }

    /// <summary>
    /// Polls every 0.2 s while event-bundle data is downloading, with the polling overlay shown. It
    /// then either reports an empty list or builds the bundle grid and slides it in.
    /// </summary>
    private IEnumerator CheckIsDownloadingEventBundleData() {
        if (Service.Get<ShopService>().IsGettingEventBundleData) {
            Service.Get<PopupService>().ShowPolling();
            while (Service.Get<ShopService>().IsGettingEventBundleData) {
                yield return new WaitForSeconds(0.2f);
            }
            Service.Get<PopupService>().HidePolling();
        }
        
        if (Service.Get<ShopService>().IsBundleListEmpty()) {
            PopupService ps = Service.Get<PopupService>();
            string btnOkText = Text.Get("BUTTON_OK");
            ps.ShowGeneralPopup(Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_TITLE"),
                                Text.Get("POPUP_SHOP_NO_BUNDLE_ERROR_DESCRIPTION"),
                                ErrorType.OtherErrors,
                                btnOkText,
                                (action) => {
                                    Service.Get<PopupService>().CloseTopestPopup(false);
                });
        }
        else {
            // The grid build starts before the switch. Its first pass, clearing old items, runs
            // right away, before SwitchToBundleList.
            StartCoroutine("SetupBundlePanel");
            SwitchToBundleList();
        }
        yield return null;
    }

    /// <summary>
    /// Only updates the event-bundle badge; the response argument is not read.
    /// </summary>
    private void OnGetBundleDataResponse(object[] param) {
        if (NewEventTriggerBundleNotificationObject != null) {
                
            if (m_shop_service.m_eventTriggeredBundleAvailable) {
                NewEventTriggerBundleNotificationObject.SetActive(true);
            }
            else {
                NewEventTriggerBundleNotificationObject.SetActive(false);
            }
        }
        
    }

    /// <summary>
    /// Handles ShopService.OnIAPListOpen and the affirmative button of the not-enough-currency
    /// popup.
    /// </summary>
    private void StartCheckIsDownloadingIAPData(object[] param) {
        if( EvbeDorUtilities.IsNetworkNotAvailable() ) {
            EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            return;
        }

        // this calls Event OnProductListLoadCompleted handled by SetupIAPPanel after data received
        Service.Get<IAPService>().LoadProductList();
        StartCoroutine("CheckIsDownloadingIAPData");
    }

    /// <summary>
    /// Checks LocalizedPriceLoading every 0.2 s until it clears. The list is built and shown only
    /// if LocalizedPriceLoaded is then true; otherwise the coroutine ends with no panel change and
    /// no popup.
    /// </summary>
    private IEnumerator CheckIsDownloadingIAPData() {
        if (Service.Get<IAPService>().LocalizedPriceLoading) {
            while (Service.Get<IAPService>().LocalizedPriceLoading) {
                yield return new WaitForSeconds(0.2f);
            }
        }

        if( Service.Get<IAPService>().LocalizedPriceLoaded ) {
            SetupIAPPanel(null);
            SwitchToIAPList();
        }

        yield return null;
    }

}
