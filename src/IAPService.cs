/*
 * Keeps the catalogue of six consumable packs, asks the app store for their localized prices, and
 * turns store purchase callbacks into one OnPurchaseDone event. Awake fills the pack list, and
 * LoadProductList turns it into store items and starts GetLocalizedProductList. That coroutine
 * shows a polling popup and waits until a store callback clears the loading flag.
 * OnProductPriceListLoaded fills the product-id dictionary that getItemWithProductID and
 * OnPurchaseSucceed read, so prices must finish loading before a purchase succeeds. The handlers
 * are attached to the store's static events only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class IAPService : CSingleton
{
    #region fields
    /// <summary>
    /// Raised in three forms: true and the matched pack after a valid purchase, false and the error
    /// text on failure, and false and null on cancel. Subscribers tell the cases apart by the first
    /// argument.
    /// </summary>
    public static event GalnovoAction OnPurchaseDone;
    public static event GalnovoAction OnMachineUnlocked;
    public static event GalnovoAction OnProductListLoadCompleted;

    /// <summary>
    /// Pack definitions in the order Awake adds them; GetIAPObject and OnPurchaseSucceed search
    /// this list by product id and take the first match.
    /// </summary>
    private List<IAPObject> m_IAPObjectList = new List<IAPObject>();
    /// <summary>
    /// Set by OnProductPriceListLoaded; once true, GetLocalizedProductList exits at once and never
    /// asks the store again.
    /// </summary>
    private bool m_localizedPriceLoaded;
    /// <summary>
    /// True from the store request until either price callback clears it; GetLocalizedProductList
    /// polls it every frame.
    /// </summary>
    private bool m_localizedPriceLoading;
    /// <summary>
    /// Localized store data keyed by product id, filled only by OnProductPriceListLoaded;
    /// LoadProductList skips building items when it already holds entries.
    /// </summary>
    private Dictionary<string, AppstoreItem> m_appStoreItemDict = new Dictionary<string, AppstoreItem>();
    #endregion

    #region proporties
    public List<IAPObject> IAPObjectList { get { return m_IAPObjectList; } }
    public bool LocalizedPriceLoading { get { return m_localizedPriceLoading; } }
    public bool LocalizedPriceLoaded { get { return m_localizedPriceLoaded; } }
    
    /// <summary>
    /// Passed as the last argument of payment analytics in OnPurchaseSucceed; stays empty unless a
    /// caller assigns it.
    /// </summary>
    public string launchLocation = String.Empty;
    #endregion

    #region events
    private void Awake()
    {
        // The guard keeps a second Awake from appending the six packs again.
        if (m_IAPObjectList.Count == 0)
        {
            string iapPackage1Json = "{\"_id\":0,\"_nm\":\"Pack 1\",\"_p\":\"$0.99\",\"_a\":1,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack1\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack1\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack1\"}";
            string iapPackage2Json = "{\"_id\":1,\"_nm\":\"Pack 2\",\"_p\":\"$3.99\",\"_a\":5,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack2\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack2\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack2\"}";
            string iapPackage3Json = "{\"_id\":2,\"_nm\":\"Pack 3\",\"_p\":\"$8.99\",\"_a\":12,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack3\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack3\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack3\"}";
            string iapPackage4Json = "{\"_id\":3,\"_nm\":\"Pack 4\",\"_p\":\"$16.99\",\"_a\":24,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack4\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack4\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack4\"}";
            string iapPackage5Json = "{\"_id\":4,\"_nm\":\"Pack 5\",\"_p\":\"$34.99\",\"_a\":50,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack5\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack5\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack5\"}";
            string iapPackage6Json = "{\"_id\":5,\"_nm\":\"Pack 6\",\"_p\":\"$64.99\",\"_a\":100,\"_pid_ios\":\"Cytera.BigHero6BotFight.pack6\",\"_pid_gp\":\"Cytera.BigHero6BotFight.pack6\",\"_pid_a\":\"Cytera.BigHero6BotFight.pack6\"}";

            // Each string is deserialized by JsonFx into its own IAPObject, and the six objects
            // are then added in pack order.
            IAPObject package1 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage1Json);
            IAPObject package2 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage2Json);
            IAPObject package3 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage3Json);
            IAPObject package4 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage4Json);
            IAPObject package5 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage5Json);
            IAPObject package6 = JsonFx.Json.JsonReader.Deserialize<IAPObject>(iapPackage6Json);

            m_IAPObjectList.Add(package1);
            m_IAPObjectList.Add(package2);
            m_IAPObjectList.Add(package3);
            m_IAPObjectList.Add(package4);
            m_IAPObjectList.Add(package5);
            m_IAPObjectList.Add(package6);
            
        }
    }
    
    void OnEnable()
    {
        // The same five pairs are detached in OnDisable. Without that removal the static events
        // would keep calling this instance after it is disabled or destroyed, and re-enabling
        // would attach duplicate handlers.
        AppstoreManager.marketPurchaseReadyToUse += OnProductPriceListLoaded;
        AppstoreManager.marketNotAvailable += OnProductPriceListNotLoaded;
        AppstoreManager.marketPurchaseDidSucceed += OnPurchaseSucceed;
        AppstoreManager.marketPurchaseDidFail += OnPurchaseFail;
        AppstoreManager.marketPurchaseCancelled += OnPurchaseCancel;
    }

    void OnDisable()
    {
        AppstoreManager.marketPurchaseReadyToUse -= OnProductPriceListLoaded;
        AppstoreManager.marketNotAvailable -= OnProductPriceListNotLoaded;
        AppstoreManager.marketPurchaseDidSucceed -= OnPurchaseSucceed;
        AppstoreManager.marketPurchaseDidFail -= OnPurchaseFail;
        AppstoreManager.marketPurchaseCancelled -= OnPurchaseCancel;
    }
    #endregion

    #region service requests
    public void LoadProductList()
    {
        Debug.Log("Loading Product List");
        // Stays empty when the dictionary already has entries, so in that case the coroutine
        // receives an empty list.
        List<AppstoreItem> items = new List<AppstoreItem>();
        if (m_appStoreItemDict.Count == 0)
        {
            foreach (IAPObject iapObj in m_IAPObjectList)
            {
                // Every pack becomes a consumable store item carrying its product id and its
                // numeric ID as a string.
                AppstoreItem item = new AppstoreItem(1, iapObj.ProductID, iapObj.ID.ToString(), Consumable.kConsumable, null, string.Empty, string.Empty);
                Debug.Log("--> loading IAPObject into list <--- " + item.ToString());
                items.Add(item);
            }
        }
        Debug.Log("Finish loading Product List. Total item in list: " + m_appStoreItemDict.Count);
        // Started by method name, so the coroutine can also be stopped by that name; the list is
        // passed as its single argument.
        StartCoroutine("GetLocalizedProductList", items);

    }

    /// <summary>
    /// Asks the store for localized prices once and suspends until a price callback ends the
    /// request. If prices are already loaded it ends immediately. If a request is already running
    /// it also ends at once without waiting, so only the first caller waits on the flag.
    /// </summary>
    public IEnumerator GetLocalizedProductList(List<AppstoreItem> items)
    {
        Debug.Log("Getting Localised Product List");
        if (m_localizedPriceLoaded)
        {
            Debug.Log("Localized product list already exists. Breaking from function");
            yield break;
        }

        if (!m_localizedPriceLoading)
        {
            m_localizedPriceLoading = true;
            // Whichever callback ends the request also hides this polling popup.
            Service.Get<PopupService>().ShowPolling(string.Empty);
            AppstoreManager.LoadProductList(items);
            // Yields one frame at a time until OnProductPriceListLoaded or
            // OnProductPriceListNotLoaded sets the flag back to false.
            while (m_localizedPriceLoading)
            {
                yield return null;
            }
        }
    }

    public AppstoreItem getItemWithProductID(string productId)
    {
        AppstoreItem item;
        // When the id was never loaded, TryGetValue leaves item at its default value, and that
        // value is returned.
        m_appStoreItemDict.TryGetValue(productId, out item);
        return item;
    }

    public void BuyProduct(AppstoreItem item)
    {
        AppstoreManager.BuyProduct(item);
    }

    public bool hasUnsentItems()
    {
        return AppstoreManager.hasUnsentItems();
    }

    public void sendNextInUnsent()
    {
        AppstoreManager.sendNextInUnsent();
    }

    /// <summary>
    /// Linear scan over the packs; returns the first one with an equal product id, or null when
    /// none matches.
    /// </summary>
    public IAPObject GetIAPObject(string productID)
    {
        foreach (IAPObject iapObj in m_IAPObjectList)
        {
            if (iapObj.ProductID == productID)
            {
                return iapObj;
            }
        }
        return null;
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// Receives the store's JSON array of product records, parsed as one dictionary of string
    /// values per product.
    /// </summary>
    private void OnProductPriceListLoaded(string localizedPriceListJson)
    {
        Debug.Log("Product Price List Finish Loading");
        // A null or empty payload returns here, before the popup, the flags and the completion
        // event below are touched.
        if (string.IsNullOrEmpty(localizedPriceListJson))
        {
            return;
        }
        Dictionary<string, string>[] localizedPriceList = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>[]>(localizedPriceListJson);
        foreach (Dictionary<string, string> priceList in localizedPriceList)
        {
            AppstoreItem item = new AppstoreItem();
            // Every record must contain each listed key, because the dictionary indexer throws
            // KeyNotFoundException for a missing one.
            item.productId = priceList["productIdentifier"];
            item.localizedTitle = priceList["localizedTitle"];
            item.localizedDescription = priceList["localizedDescription"];
            item.localizedPriceString = priceList["localizedPrice"];
            item.locale = priceList["localeCode"];
            item.currency = priceList["currencyCode"];
            // Convert.ToSingle parses with the current culture, so the price text must match that
            // culture's decimal format.
            item.price = Convert.ToSingle(priceList["price"]);

            // Add throws ArgumentException if a product id is already in the dictionary, for
            // example when the same record appears twice.
            m_appStoreItemDict.Add(item.productId, item);
            Debug.Log(item.ToString());
        }
        Service.Get<PopupService>().HidePolling();
        // Both flags change together: setting loaded stops future requests, and clearing loading
        // releases the waiting coroutine.
        m_localizedPriceLoaded = true;
        m_localizedPriceLoading = false;
        OnProductListLoadCompleted.InvokeEvent();
    }

    /// <summary>
    /// Ends the request without marking prices as loaded, so a later GetLocalizedProductList asks
    /// the store again.
    /// </summary>
    private void OnProductPriceListNotLoaded()
    {
        Service.Get<PopupService>().HidePolling();
        m_localizedPriceLoading = false;
        Service.Get<PopupService>().ShowGeneralPopup(
            Text.Get("POPUP_APPSTORE_ERROR_TITLE"),
            Text.Get("POPUP_APPSTORE_ERROR_DESCRIPTION"),
            ErrorType.OtherErrors, Text.Get("BUTTON_OK"), param =>
            {
                // The OK button only closes the topmost popup.
                Service.Get<PopupService>().CloseTopestPopup();
            });
    }

    private void OnPurchaseSucceed(AppstoreItem item)
    {
        Debug.Log("Payment Sucess for: " + item.ToString());
        // The localized entry must already be in the dictionary, because its currency, locale and
        // price feed the analytics calls below.
        AppstoreItem actualItem = getItemWithProductID(item.productId);
        Debug.Log("Actual item: " + actualItem.ToString());

        bool isValidItem = false;
        int reward = 0;
        // Searches for the pack with the bought product id. The first match sets the reward
        // amount, raises OnPurchaseDone and marks the player as a paying user.
        foreach (IAPObject iapObj in m_IAPObjectList)
        {
            if(item.productId.Equals(iapObj.ProductID))
            {
                isValidItem = true;
                reward = iapObj.Amount;
                OnPurchaseDone.InvokeEvent(true, iapObj);    

                GameUtility.GetGamePlayer().paidUser = true;

                break;
            }
        }
        // Analytics run before the validity check, so an unknown product id is still tracked, with
        // a reward of 0, before the exception is thrown. For a matched pack whose Amount is 5,
        // both calls record 5.
        AnalyticsManager.trackPayment(actualItem.currency,actualItem.locale,actualItem.price,actualItem.productId,reward,launchLocation);
        AnalyticsManager.trackResourceEarning(TrackingConstants.EARN_EVENT.PURCHASE_PRISMS, TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY, reward, true);

        if (!isValidItem)
        {
            // Thrown only after the events and analytics above have already run, and nothing they
            // did is undone.
            throw new IAPException("Invalid Item");
        }
    }

    private void OnPurchaseFail(string error)
    {
        // Forwards the store's error text as the second argument of a failed result.
        OnPurchaseDone.InvokeEvent(false, error);
    }

    private void OnPurchaseCancel()
    {
        // A cancel is reported as a failure with a null payload, so subscribers receive no error
        // text.
        OnPurchaseDone.InvokeEvent(false, null);
    }
    #endregion
}
