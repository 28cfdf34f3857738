// The store manager over AppstoreBinding: asks the native store, receives its answers (as the native plugin's messages to this object) and has each bought item's receipt checked by the account server before it counts.
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using JsonFx.Json;

/// <summary>
/// A bought item waits in the unsent list (kept in persistentDataPath, so it survives a restart)
/// until the account server has answered its receipt check: accepted, marketPurchaseDidSucceed
/// fires; refused, marketPurchaseDidFail. A check that cannot reach the server leaves the item for
/// sendNextInUnsent to send again.
/// </summary>
public class AppstoreManager : MonoBehaviour
{
    public static event Action<string> marketPurchaseReadyToUse;
    public static event Action marketNotAvailable;
    public static event Action<AppstoreItem> marketPurchaseDidSucceed;
    public static event Action<string> marketPurchaseDidFail;
    public static event Action marketPurchaseCancelled;

    private const string UNSENT_FILE = "appstore_unsent.json";
    private static List<AppstoreItem> s_unsent;
    private static string s_unsentPath;
    private static bool s_sending;

    #region requests
    public static bool CanMakePurchase()
    {
        return AppstoreBinding.CanMakePurchase();
    }

    /// <summary>
    /// The localized list comes back through marketPurchaseReadyToUse; a store that cannot sell
    /// answers marketNotAvailable at once.
    /// </summary>
    public static void LoadProductList(List<AppstoreItem> items)
    {
        if (!CanMakePurchase())
        {
            if (marketNotAvailable != null) marketNotAvailable();
            return;
        }
        AppstoreBinding.LoadProductList(items);
    }

    public static void BuyProduct(AppstoreItem item)
    {
        if (!CanMakePurchase())
        {
            if (marketPurchaseDidFail != null) marketPurchaseDidFail("The store cannot make purchases");
            return;
        }
        AppstoreBinding.BuyProduct(item);
    }

    public static bool hasUnsentItems()
    {
        return Unsent.Count > 0;
    }

    /// <summary>
    /// Sends the oldest unsent item's receipt for checking; one check at a time.
    /// </summary>
    public static void sendNextInUnsent()
    {
        if (s_sending || Unsent.Count == 0 || EvbeDorUtilities.IsNetworkNotAvailable())
        {
            return;
        }
        s_sending = true;
        AppstoreItem item = Unsent[0];
        Service.Get<ServerService>().VerifyReceipt(item, delegate(object[] param) { OnVerifyReceiptResponse(item, param[0] as HttpResponse); });
    }
    #endregion

    #region the native store's messages
    public void productListReceived(string localizedPriceListJson)
    {
        if (marketPurchaseReadyToUse != null) marketPurchaseReadyToUse(localizedPriceListJson);
    }

    public void productListRequestFailed(string error)
    {
        if (marketNotAvailable != null) marketNotAvailable();
    }

    /// <summary>
    /// itemJson: the bought item as ToDict writes it, with its "transaction".
    /// </summary>
    public void purchaseSuccessful(string itemJson)
    {
        AppstoreItem item = new AppstoreItem(JsonReader.Deserialize<Dictionary<string, object>>(itemJson));
        if (item.PaymentTransaction == null)
        {
            if (marketPurchaseDidFail != null) marketPurchaseDidFail("Purchase without a transaction");
            return;
        }
        Unsent.Add(item);
        SaveUnsent();
        sendNextInUnsent();
    }

    public void purchaseFailed(string error)
    {
        if (marketPurchaseDidFail != null) marketPurchaseDidFail(error);
    }

    public void purchaseCancelled(string error)
    {
        if (marketPurchaseCancelled != null) marketPurchaseCancelled();
    }
    #endregion

    private static void OnVerifyReceiptResponse(AppstoreItem item, HttpResponse response)
    {
        s_sending = false;
        if (response == null || !response.IsSuccess())
        {
            if (marketPurchaseDidFail != null) marketPurchaseDidFail(response != null ? response.Message : "No answer");
            return;
        }
        GalnovoLiveResponse reply = null;
        try
        {
            reply = JsonReader.Deserialize<GalnovoLiveResponse>(response.ResponseData);
        }
        catch (Exception e)
        {
            D.Warn("Receipt check answer unreadable: " + e.Message);
        }
        Unsent.Remove(item);
        SaveUnsent();
        if (reply != null && reply.status_no == 0)
        {
            if (marketPurchaseDidSucceed != null) marketPurchaseDidSucceed(item);
        }
        else if (marketPurchaseDidFail != null)
        {
            marketPurchaseDidFail(reply != null && !string.IsNullOrEmpty(reply.info) ? reply.info : "Receipt refused");
        }
        sendNextInUnsent();
    }

    private static List<AppstoreItem> Unsent
    {
        get
        {
            if (s_unsent == null || s_unsentPath != Application.persistentDataPath)
            {
                s_unsentPath = Application.persistentDataPath;
                s_unsent = new List<AppstoreItem>();
                string json = EvbeDorUtilities.getDataFromFile(Application.persistentDataPath, UNSENT_FILE);
                Dictionary<string, object>[] saved = string.IsNullOrEmpty(json) ? null : JsonReader.Deserialize<Dictionary<string, object>[]>(json);
                if (saved != null)
                {
                    foreach (Dictionary<string, object> dict in saved)
                    {
                        s_unsent.Add(new AppstoreItem(dict));
                    }
                }
            }
            return s_unsent;
        }
    }

    private static void SaveUnsent()
    {
        List<Dictionary<string, object>> saved = new List<Dictionary<string, object>>();
        foreach (AppstoreItem item in Unsent)
        {
            saved.Add(item.ToDict());
        }
        EvbeDorUtilities.saveDataToFile(Application.persistentDataPath, UNSENT_FILE, JsonWriter.Serialize(saved));
    }
}
