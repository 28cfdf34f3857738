/*
 * Keeps the gold total for the units picked for sale and pays it out. ComputeSale prices the
 * static UnitSelectedList selection and shows the total. SellUnitsInList removes each unit from
 * the player, credits gold for the units actually removed and clears the selection.
 */
using UnityEngine;

public class UnitSellList : UnitSelectedList
{
    private uint m_sale;

    /// <summary>
    /// Label 0 shows the bare total; label 1 shows the total after a localized caption.
    /// </summary>
    [SerializeField]
    private UILabel[] m_salePrice = new UILabel[2];

    public uint SalePrice
    {
        get
        {
            return this.m_sale;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.m_sale = 0u;
    }

    public override void DisplaySelectedList()
    {
        base.DisplaySelectedList();
        this.ComputeSale();
    }

    public void ComputeSale()
    {
        uint total = 0u;
        foreach (Unit current in UnitSelectedList.selectedList)
        {

            D.Log("Rarity Tier: " + current.getMetaUnit().RarityTier);
            total += UnitPrice(current);
        }
        this.m_sale = total;
        if (UnitSelectedList.selectedList.Count == 0)
        {
            this.m_sale = 0u;
        }
        if (this.m_salePrice[0] != null)
        {
            this.m_salePrice[0].text = this.m_sale.ToString();
        }
        if (this.m_salePrice[1] != null)
        {
            this.m_salePrice[1].text = Text.Get("BM_USL_GOLD_DES") + " " + total;
        }
    }

    private static uint UnitPrice(Unit unit)
    {
        // Price is level times 50 times rarity tier, so a level 10 unit of tier 3 sells for 1500.
        return (uint)((unit.GetCurrentLevel() * 50) * unit.getMetaUnit().RarityTier);
    }

    public void SellUnitsInList()
    {
        this.ComputeSale();
        foreach (Unit current in UnitSelectedList.selectedList)
        {
            uint unit_id = current.unit_id;
            uint uid = current.ID;
            if (!GameUtility.GetGamePlayer().RemoveUnit(current))
            {
                D.Warn("Unable to sell units");
                // A unit that could not be removed is taken back out of the total. Example: units
                // worth 1500 and 500 give 2000; if the second removal fails, 1500 is paid.
                this.m_sale -= UnitPrice(current);
            }
            else
            {
                AnalyticsManager.trackUnit(unit_id, uid, EvbeDor.Analytics.TrackingConstants.AREA.UNITS, -1);
            }
        }
        UnitSelectedList.ClearList();
        // Coins are added once, after all removals, and the analytics event then records the same
        // amount.
        GameUtility.GetGamePlayer().AddCoins(this.m_sale);
        EvbeDor.Service.Get<HUDService>().RefreshHUD();
        AnalyticsManager.trackResourceEarning(EvbeDor.Analytics.TrackingConstants.EARN_EVENT.UNIT_SALE, EvbeDor.Analytics.TrackingConstants.RESOURCE_TYPE.GOLD, (int)this.m_sale);
        this.m_sale = 0u;
        if (this.m_salePrice[0] != null)
        {
            this.m_salePrice[0].text = this.m_sale.ToString();
        }
    }
}
