// One shop bundle as the server's bundle lists (and the shop's defaults) describe it; JsonReader fills the fields by their keys.
using System;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// A bundle sells its items for price premium currency. Times are Unix seconds of server time:
/// an event bundle sells until end_time (0: no end) and for promo_price between promo_start_time
/// and promo_end_time. An event-triggered bundle is offered once the player reaches trigger_level,
/// for trigger_duration seconds from that moment. purchase_limit caps the purchases (0: no cap).
/// The purchase count and the trigger moment are kept on this device (PlayerPrefs), by bundle_id.
/// </summary>
public class BundleObject
{
    public int bundle_id;
    public int type;
    public string _name;
    public string _description;
    public int price;
    public int purchase_limit;
    public long end_time;
    public int promo_price;
    public long promo_start_time;
    public long promo_end_time;
    public int trigger_level;
    public long trigger_duration;

    public int item_coins;
    public int item_social_currency;
    public int item_hero_power;
    public int item_energy;
    public int item_inventory_space;
    public List<uint> item_units;
    public Dictionary<string, int> item_evolution_materials;

    public Gacha gacha;
    public List<uint> unit_assets;

    public int BundleID { get { return bundle_id; } }
    public BundleType Type { get { return (BundleType)type; } }
    public string Name { get { return _name; } }
    public int Cost { get { return price; } }
    public int PromoCost { get { return promo_price; } }
    public Gacha Gacha { get { return gacha; } }
    public List<uint> UnitAssets { get { return unit_assets != null ? unit_assets : new List<uint>(); } }
    public bool IsEvent { get { return Type == BundleType.Event || Type == BundleType.EventTriggered; } }
    public bool IsEventTriggered { get { return Type == BundleType.EventTriggered; } }

    #region limits and time
    private string PurchaseCountKey { get { return "bundle_purchase_count_" + bundle_id; } }
    private string TriggerTimeKey { get { return "bundle_trigger_time_" + bundle_id; } }

    private static long ServerNow()
    {
        return (long)(EvbeDorUtilities.GetCurrentTime() + GameUtility.GetCurrentServerTimeDiff());
    }

    private int GetPurchaseCount()
    {
        return PlayerPrefs.GetInt(PurchaseCountKey, 0);
    }

    /// <summary>
    /// The purchases left under the limit; 0 for a bundle without a limit.
    /// </summary>
    public int GetPurchaseCountLeft()
    {
        return purchase_limit > 0 ? Math.Max(0, purchase_limit - GetPurchaseCount()) : 0;
    }

    public bool IsOverPurchaseLimit()
    {
        return purchase_limit > 0 && GetPurchaseCount() >= purchase_limit;
    }

    public bool IsExpire()
    {
        return IsEvent && end_time > 0 && ServerNow() >= end_time;
    }

    public bool IsOnPromotion(long currentTime)
    {
        return promo_end_time > 0 && currentTime >= promo_start_time && currentTime < promo_end_time;
    }

    /// <summary>
    /// Holds once the trigger has fired, or while the player's level is at trigger_level or more.
    /// </summary>
    public bool CheckIsTriggerConditionFulfilled()
    {
        if (!IsEventTriggered)
        {
            return true;
        }
        return GetTriggerTime() > 0 || GameUtility.GetGamePlayer().level >= trigger_level;
    }

    /// <summary>
    /// Starts the offer at serverTime; a trigger fires once, later calls keep the first moment.
    /// </summary>
    public void ActivateTrigger(long serverTime)
    {
        if (IsEventTriggered && GetTriggerTime() == 0)
        {
            PlayerPrefs.SetInt(TriggerTimeKey, (int)serverTime);
            PlayerPrefs.Save();
        }
    }

    private long GetTriggerTime()
    {
        return PlayerPrefs.GetInt(TriggerTimeKey, 0);
    }

    /// <summary>
    /// True for an event-triggered bundle whose offer, started by ActivateTrigger, has run out at time.
    /// </summary>
    public bool IsTriggerDurationOver(long time)
    {
        long start = GetTriggerTime();
        return IsEventTriggered && start > 0 && time >= start + trigger_duration;
    }

    public string GetTimeLeftAsString()
    {
        return FormatTimeLeft(end_time - ServerNow());
    }

    public string GetPromoTimeLeftAsString()
    {
        return FormatTimeLeft(promo_end_time - ServerNow());
    }

    public string GetEventTriggerTimeLeftAsString()
    {
        long start = GetTriggerTime();
        return FormatTimeLeft(start > 0 ? start + trigger_duration - ServerNow() : trigger_duration);
    }

    /// <summary>
    /// "2 DAYS 03:04:05", or "03:04:05" under a day; nothing left shows "00:00:00".
    /// </summary>
    private static string FormatTimeLeft(long seconds)
    {
        TimeSpan left = TimeSpan.FromSeconds(Math.Max(0, seconds));
        string clock = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
        if (left.Days > 0)
        {
            return left.Days + " " + Text.Get(left.Days > 1 ? "DAYS" : "DAY") + " " + clock;
        }
        return clock;
    }
    #endregion

    /// <summary>
    /// Gives the bundle's items to the player and counts the purchase. The price is taken by the
    /// caller (ShopService.PurchaseBundle).
    /// </summary>
    public void PurchaseBundle()
    {
        GamePlayer player = GameUtility.GetGamePlayer();
        if (item_coins > 0)
        {
            player.AddCoins((uint)item_coins);
        }
        if (item_social_currency > 0)
        {
            player.AddSocialCurrency(item_social_currency);
        }
        if (item_hero_power > 0)
        {
            player.AddHeroPower(item_hero_power);
        }
        if (item_energy > 0)
        {
            player.AddEnergy(item_energy);
        }
        if (item_inventory_space > 0)
        {
            player.unit_inventory_capacity_purchased += item_inventory_space;
        }
        if (item_units != null)
        {
            foreach (uint unitID in item_units)
            {
                player.AddUnit(unitID);
            }
        }
        if (item_evolution_materials != null)
        {
            foreach (KeyValuePair<string, int> kvp in item_evolution_materials)
            {
                player.AddEvolutionItem(Convert.ToUInt32(kvp.Key), kvp.Value);
            }
        }
        player.IsDirty = true;
        PlayerPrefs.SetInt(PurchaseCountKey, GetPurchaseCount() + 1);
        PlayerPrefs.Save();
    }
}
