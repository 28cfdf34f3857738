// One gacha as the server's gacha_list and do_gacha describe it; JsonReader fills the fields by their keys.
using System.Collections.Generic;

/// <summary>
/// A draw of ca cards for dc premium currency or sp social points, with coins (cr) and social points
/// (sr) given back and extra units (eu). A promo gacha has an end time (et, Unix seconds of server
/// time) and is expired from then on.
/// </summary>
public class Gacha
{
    public uint _id;
    public string _nm;
    public string bin;
    public bool e;
    public int gi;
    public int ca;
    public int dc;
    public int sp;
    public int cr;
    public int sr;
    public double et;
    public Dictionary<string, GachaExtraUnits> eu;

    public uint ID { get { return _id; } }
    public string BannerName { get { return _nm; } }
    public bool IsEnabled { get { return e; } }
    public int GachaDataID { get { return gi; } }
    public int CardAmount { get { return ca; } }
    public int PremiumCurrencyCost { get { return dc; } }
    public int SocialCurrencyCost { get { return sp; } }
    public int CoinsReward { get { return cr; } }
    public int SocialCurrencyReward { get { return sr; } }
    public Dictionary<string, GachaExtraUnits> GachaExtraUnitsDictionary { get { return eu; } }

    public bool IsPromo()
    {
        return et > 0;
    }

    /// <summary>
    /// time is server time in Unix seconds; a gacha without an end time never expires.
    /// </summary>
    public bool IsExpired(double time)
    {
        return IsPromo() && time >= et;
    }
}
