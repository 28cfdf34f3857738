// One inbox message as the server's inbox lists describe it; JsonReader fills the fields by their keys.
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A broadcast message (to every player) or a player message, with an optional banner, link
/// (InboxBroadcastLinkType) and gifts. expire_time is Unix seconds of server time (0: never).
/// read and claimed are what the server already holds; the player's own inbox records (1 done
/// here, 2 once the server has it) add what this device did since.
/// </summary>
public class InboxObject
{
    public int message_id;
    public string title;
    public string message;
    public string banner;
    public int link;
    public long expire_time;
    public List<InboxGift> gift;
    public bool read;
    public bool claimed;
    public bool isBroadcast;

    public int MessageID { get { return message_id; } }
    public string Title { get { return title; } }
    public string Message { get { return message; } }
    public int BroadcastLink { get { return link; } }
    public List<InboxGift> Gift { get { return gift; } }
    public bool IsBroadcast { get { return isBroadcast; } }
    public bool GotReward { get { return gift != null && gift.Count > 0; } }

    public bool HasBanner()
    {
        return !string.IsNullOrEmpty(banner);
    }

    public string GetBannerName()
    {
        return banner;
    }

    public bool IsRead()
    {
        return read || GameUtility.GetGamePlayer().IsInboxRead(isBroadcast, message_id);
    }

    public bool IsRewardClaimed()
    {
        return claimed || GameUtility.GetGamePlayer().IsInboxClaimed(isBroadcast, message_id);
    }

    public bool IsExpire()
    {
        return expire_time > 0 && ServerNow() >= expire_time;
    }

    /// <summary>
    /// Records the message as read and tells the server.
    /// </summary>
    public void SetIsRead()
    {
        if (IsRead())
        {
            return;
        }
        GamePlayer player = GameUtility.GetGamePlayer();
        (isBroadcast ? player.inboxBroadcastReadDictionary : player.inboxPlayerReadDictionary)[message_id] = 1;
        (isBroadcast ? player.inboxBroadcastReadServerUpdateList : player.inboxPlayerReadServerUpdateList).Add(message_id);
        player.IsDirty = true;
        SendUpdate();
    }

    /// <summary>
    /// Gives the gifts to the player once, records the claim and tells the server. Nothing happens
    /// for a message without gifts, already claimed or expired.
    /// </summary>
    public void ClaimRewards()
    {
        if (!GotReward || IsRewardClaimed() || IsExpire())
        {
            return;
        }
        GamePlayer player = GameUtility.GetGamePlayer();
        foreach (InboxGift g in gift)
        {
            switch (g.type.ToLowerInvariant())
            {
                case "gold":
                    player.AddCoins((uint)Math.Max(0, g.quantity));
                    break;
                case "premium_currency":
                    player.AddPremiumCurrency(g.quantity);
                    break;
                case "social_currency":
                    player.AddSocialCurrency(g.quantity);
                    break;
                case "energy":
                    player.AddEnergy(g.quantity);
                    break;
                case "hero_power":
                    player.AddHeroPower(g.quantity);
                    break;
                case "unit":
                    for (int i = 0; i < g.quantity; i++)
                    {
                        player.AddUnit((uint)g.key);
                    }
                    break;
                case "evo_material":
                    player.AddEvolutionItem((uint)g.key, g.quantity);
                    break;
            }
        }
        (isBroadcast ? player.inboxBroadcastClaimedDictionary : player.inboxPlayerClaimedDictionary)[message_id] = 1;
        (isBroadcast ? player.inboxBroadcastClaimedServerUpdateList : player.inboxPlayerClaimedServerUpdateList).Add(message_id);
        player.IsDirty = true;
        SendUpdate();
    }

    /// <summary>
    /// "2 DAYS 03:04:05", or "03:04:05" under a day; empty for a message that never expires.
    /// </summary>
    public string GetTimeLeftString()
    {
        if (expire_time <= 0)
        {
            return string.Empty;
        }
        TimeSpan left = TimeSpan.FromSeconds(Math.Max(0, expire_time - ServerNow()));
        string clock = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
        return left.Days > 0 ? left.Days + " " + Text.Get(left.Days > 1 ? "DAYS" : "DAY") + " " + clock : clock;
    }

    private static long ServerNow()
    {
        return (long)(EvbeDorUtilities.GetCurrentTime() + GameUtility.GetCurrentServerTimeDiff());
    }

    private static void SendUpdate()
    {
        if (!EvbeDorUtilities.IsNetworkNotAvailable())
        {
            Service.Get<InboxService>().UpdateServerInboxData();
        }
    }
}
