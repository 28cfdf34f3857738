/*
 * Builds a scrolling list of hero power purchase buttons and passes their clicks to the shop
 * service. Start creates one HeroPowerButton per entry of SHOP_HERO_POWER_PRICE_LIST, hooks each
 * button into this panel's dragging, then lays out the grid. Clicks arrive through the static
 * HeroPowerButton callback. m_location decides how the purchase is passed on, and
 * RefreshHeroPowerValue is handed over so the labels can update afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

using EvbeDor;
using UnityExtensions;

public class HeroPowerScrollPanel : MonoBehaviour
{
    /// <summary>
    /// SHOP or BATTLE; this chooses the button scale, which labels get refreshed and which close
    /// callback goes with a purchase.
    /// </summary>
    [SerializeField] private HeroPowerScrollPanelLocation m_location;

    [SerializeField] private UILabel m_heroPowerValueLabel;
    [SerializeField] private UILabel m_premiumCurrencyLabel;

    public delegate void closeClicked();
    public closeClicked callbackOnCloseClicked;

    void OnEnable()
    {
        // The callback is static, so every enabled panel handles every HeroPowerButton click, not
        // only clicks from its own children.
        HeroPowerButton.m_onClickCallback += this.OnHeroPowerButtonClick;
    }

    void OnDisable()
    {
        HeroPowerButton.m_onClickCallback -= this.OnHeroPowerButtonClick;
    }
    
    void Start()
    {
        // Init the buttons with their corresponding price.
        foreach( KeyValuePair<int, int> entry in BH6Constants.SHOP_HERO_POWER_PRICE_LIST )
        {
            // Price-list keys are quantities and values are total costs, matching Init(quantity,
            // totalCost).
            GameObject button = NGUITools.AddChild( this.gameObject, Resources.Load("Shop/HeroPowerButton") as GameObject );
            button.GetComponent<HeroPowerButton>().Init( entry.Key, entry.Value );
            // Lets a drag that starts on a button scroll this panel.
            button.GetComponent<HeroPowerButton>().m_button.GetComponent<UIDragPanelContents>().draggablePanel = this.gameObject.GetComponent<UIDraggablePanel>();

            if( m_location == HeroPowerScrollPanelLocation.BATTLE )
            {
                button.transform.localScale = new Vector3(0.77f, 0.77f, 1);
            }

            GameUtility.SetLayerRecursively(button, (BH6Constants.GameLayer)this.gameObject.layer);
        }

        // Grid layout and the scroll reset run once, after every button has been created.
        this.gameObject.GetComponent<UIGrid>().Reposition();
        this.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    void RefreshHeroPowerValue( object[] param )
    {
        if( m_location == HeroPowerScrollPanelLocation.BATTLE )
        {
            if( m_heroPowerValueLabel != null )
            {
                m_heroPowerValueLabel.text = GameUtility.GetGamePlayer().hero_power.ToString();
            }

            if( m_premiumCurrencyLabel != null )
            {
                m_premiumCurrencyLabel.text = GameUtility.GetGamePlayer().premium_currency.ToString();
            }
        }
        else if( m_location == HeroPowerScrollPanelLocation.SHOP )
        {
            if( m_heroPowerValueLabel != null )
            {
                // In the shop layout the value is prefixed with a colon, as in HeroPowerPanel, and
                // the premium currency label is left untouched.
                m_heroPowerValueLabel.text = ": " + GameUtility.GetGamePlayer().hero_power.ToString();
            }
        }
    }
    
    private void OnHeroPowerButtonClick( object[] param )
    {
        // The order is set by HeroPowerButton.OnButtonClick: quantity first, then total cost.
        int quantity = (int)param[0];
        int totalCost = (int)param[1];
        
        // Both locations call the same shop method; only the battle call also passes the
        // buy-hero-power popup's close callback.
        if( m_location == HeroPowerScrollPanelLocation.SHOP )
        {
            // this is coming from the shop so let the shop handle it
            EvbeDor.Service.Get<ShopService>().ShopButtonHeroPower( quantity, totalCost, string.Empty, HeroPowerScrollPanelLocation.SHOP, this.RefreshHeroPowerValue );
        }
        else if( m_location == HeroPowerScrollPanelLocation.BATTLE )
        {
            // this is coming from the battle so handle it directly here
            EvbeDor.Service.Get<ShopService>().ShopButtonHeroPower( quantity, totalCost, string.Empty, HeroPowerScrollPanelLocation.BATTLE, this.RefreshHeroPowerValue, null, ShopBuyHeroPowerPopupHandler.closeCallback );
        }
    }
}
