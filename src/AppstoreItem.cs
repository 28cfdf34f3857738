// A store product as it crosses the native store boundary (JSON from ToDict), with its localized price and, once bought, its payment.
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A store product record that round-trips through a string-keyed dictionary: ToDict writes each
/// field under a key and the dictionary constructor reads the same keys back, so the two must
/// change together. Three keys differ from their field names: localizedPriceString travels as
/// "localizedPrice", locale as "localeCode" and currency as "currencyCode". The payment is nested
/// as its own dictionary under "transaction" only when the item has one.
/// </summary>
public class AppstoreItem
{
    public int quantity;
    public string productId;
    public string itemId;
    public Consumable consumable;
    public string localizedTitle;
    public string localizedDescription;
    public string localizedPriceString;
    public string locale;
    public string currency;
    public float price;
    public PaymentTransaction PaymentTransaction;

    public AppstoreItem()
    {
    }

    /// <summary>
    /// Leaves localizedDescription, locale, currency and price at their defaults: null strings and
    /// a price of 0.
    /// </summary>
    public AppstoreItem(int quantity, string productId, string itemId, Consumable consumable, PaymentTransaction transaction, string localizedTitle, string localizedPriceString)
    {
        this.quantity = quantity;
        this.productId = productId;
        this.itemId = itemId;
        this.consumable = consumable;
        this.PaymentTransaction = transaction;
        this.localizedTitle = localizedTitle;
        this.localizedPriceString = localizedPriceString;
    }

    /// <summary>
    /// The keys of ToDict; "transaction" holds the payment of a bought item.
    /// </summary>
    public AppstoreItem(Dictionary<string, object> dictionary)
    {
        DictionaryExtended info = new DictionaryExtended(dictionary);
        quantity = info.Get<int>("quantity");
        productId = info.Get<string>("productId");
        itemId = info.Get<string>("itemId");
        // The enum travels as its integer value, matching the int cast in ToDict, so a value read
        // back equals the one written.
        consumable = (Consumable)info.Get<int>("consumable");
        localizedTitle = info.Get<string>("localizedTitle");
        localizedDescription = info.Get<string>("localizedDescription");
        localizedPriceString = info.Get<string>("localizedPrice");
        locale = info.Get<string>("localeCode");
        currency = info.Get<string>("currencyCode");
        price = info.Get<float>("price");
        // When this gives null, PaymentTransaction stays null, as for an item not yet bought.
        Dictionary<string, object> transaction = info.Get<Dictionary<string, object>>("transaction");
        if (transaction != null)
        {
            PaymentTransaction = new PaymentTransaction(transaction);
        }
    }

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("quantity", quantity);
        result.Add("productId", productId);
        result.Add("itemId", itemId);
        result.Add("consumable", (int)consumable);
        result.Add("localizedTitle", localizedTitle);
        result.Add("localizedDescription", localizedDescription);
        result.Add("localizedPrice", localizedPriceString);
        result.Add("localeCode", locale);
        result.Add("currencyCode", currency);
        result.Add("price", price);
        // The key is left out for an unbought item, so reading the dictionary back also yields a
        // null PaymentTransaction.
        if (PaymentTransaction != null)
        {
            result.Add("transaction", PaymentTransaction.ToDict());
        }
        return result;
    }

    public override string ToString()
    {
        // For example, productId p1, itemId i1, price string 0.99 and currency USD give
        // "AppstoreItem p1 (i1) 0.99 USD".
        return String.Format("AppstoreItem {0} ({1}) {2} {3}", productId, itemId, localizedPriceString, currency);
    }
}
