/*
 * Lists store products that sell premium currency and carries out a purchase, optionally spending
 * part of it on hero power straight away. Start asks the IAP service for the product list and
 * polls until localized prices stop loading; if they loaded, it creates one IAPItemObject per
 * IAPObject. A click checks the network and, for a hero power purchase, checks that the price is
 * known and affordable. It then shows a polling popup and starts the store purchase.
 * IAPService.OnPurchaseDone hides the polling popup, credits the currency, pays for the hero power
 * if requested, and shows a result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EvbeDor;
using UnityExtensions;

public class IAPScrollPanel : MonoBehaviour
{
    [SerializeField] private UILabel m_heroPowerValueLabel;
    [SerializeField] private UILabel m_premiumCurrencyLabel;

    /// <summary>
    /// When true, m_heroPowerKey is the price-list key, that is, the hero power quantity to buy
    /// once the currency arrives.
    /// </summary>
    [SerializeField] private bool m_purchaseForHeroPower;
    /// <summary>
    /// Only stored here and exposed through IsPurchaseForContinue.
    /// </summary>
    [SerializeField] private bool m_purchaseForContinue;
    [SerializeField] private int m_heroPowerKey;
    
    public bool IsPurchaseForHeroPower { get { return m_purchaseForHeroPower; } }
    public bool IsPurchaseForContinue { get { return m_purchaseForContinue; } }

    void OnEnable()
    {
        // Both events are static; subscribing only while enabled keeps a hidden panel from
        // starting or finishing purchases.
        IAPItemObject.OnIAPItemObjectClicked += this.OnIAPButtonClick;
        IAPService.OnPurchaseDone += this.IAPPurchaseDone;
    }
    
    void OnDisable()
    {
        IAPItemObject.OnIAPItemObjectClicked -= this.OnIAPButtonClick;
        IAPService.OnPurchaseDone -= this.IAPPurchaseDone;
    }

    void Start()
    {
        this.StartCheckIsDownloadingIAPData();
    }
    
    /// <summary>
    /// Call before the player picks a product; a key missing from SHOP_HERO_POWER_PRICE_LIST makes
    /// the click show a failure popup instead of buying.
    /// </summary>
    public void InitPurchaseForHeroPower( int heroPowerKey )
    {
        m_purchaseForHeroPower = true;
        m_heroPowerKey = heroPowerKey;
    }

    public void InitPurchaseForContinue()
    {
        m_purchaseForContinue = true;
    }

    void RefreshHeroPowerValue( object[] param )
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

    #region IMPLEMENTATION
    void OnIAPButtonClick( object[] param )
    {
        // Checked before any lookup, so no polling popup appears without a connection.
        if( EvbeDorUtilities.IsNetworkNotAvailable() )
        {
            EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            return;
        }

        string productID = (string)param[0];
        AppstoreItem item = EvbeDor.Service.Get<IAPService>().getItemWithProductID( productID );
        IAPObject iapObject = EvbeDor.Service.Get<IAPService>().GetIAPObject( productID );

        // A product id unknown to either the store data or the IAP service is ignored without a
        // message.
        if( item != null && iapObject != null )
        {
            Debug.Log("AttemptToPurchaseIAP");
            
            int purchasedIAPAmount = iapObject.Amount;
            // The currency the player would own after this purchase, for example 100 bought plus
            // 30 owned gives 130.
            int ownedPremiumCurrency = purchasedIAPAmount + GameUtility.GetGamePlayer().premium_currency;

            int heroPowerValue = 1;// set default value to 1 because if something is wrong later we don't want to block the operation

            if( m_purchaseForHeroPower == true )
            {
                // A missing key means the hero power price is unknown, so the purchase is refused
                // before any store call.
                if( BH6Constants.SHOP_HERO_POWER_PRICE_LIST.TryGetValue( m_heroPowerKey, out heroPowerValue ) == false )
                {
                    EvbeDor.Service.Get<PopupService>().ShowGeneralPopup( Text.Get("POPUP_SHOP_BUY_HERO_POWER_FAIL_TITLE"),
                        Text.Get("POPUP_SHOP_BUY_HERO_POWER_FAIL_DESCRIPTION"), ErrorType.OtherErrors,
                        Text.Get( "BUTTON_OK" ), delegate {
                        EvbeDor.Service.Get<PopupService>().CloseTopestPopup( false );
                    } );

                    return;
                }
                else
                {
                    // For example, a price of 150 against 130 stops here, because even after the
                    // purchase the player could not pay for the hero power.
                    if( heroPowerValue > ownedPremiumCurrency )
                    {
                        EvbeDor.Service.Get<PopupService>().ShowGeneralPopup( Text.Get("POPUP_GENERAL_FAILURE_TITLE"),
                            Text.Get("POPUP_GENERAL_NOT_ENOUGH_PREMIUM_CURRENCY_MESSAGE"), ErrorType.OtherErrors,
                            Text.Get( "BUTTON_OK" ), delegate {
                            EvbeDor.Service.Get<PopupService>().CloseTopestPopup( false );
                        }, Text.Get("BUTTON_CANCEL"), delegate {
                                // Cancel closes every popup and runs the IAP popup's close
                                // callback if one is set.
                                EvbeDor.Service.Get<PopupService>().CloseAllPopups();

                                if( ShopBuyIAPPopupHandler.closeCallback != null )
                                {
                                    ShopBuyIAPPopupHandler.closeCallback.InvokeEvent();
                                }
                        });
                        
                        return;
                    }
                }
            }
            
            // The polling popup stays until IAPPurchaseDone hides it.
            EvbeDor.Service.Get<PopupService>().ShowPolling( string.Empty );
            EvbeDor.Service.Get<IAPService>().BuyProduct( item );
        }
    }
    
    void StartCheckIsDownloadingIAPData(object[] param = null)
    {
        if( EvbeDorUtilities.IsNetworkNotAvailable() )
        {
            EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
            return;
        }

        // Starts the product list load, then CheckIsDownloadingIAPData polls its status every 0.2
        // seconds.
        EvbeDor.Service.Get<IAPService>().LoadProductList();
        StartCoroutine( "CheckIsDownloadingIAPData" );
    }

    IEnumerator CheckIsDownloadingIAPData()
    {
        if( EvbeDor.Service.Get<IAPService>().LocalizedPriceLoading == true )
        {
            while( EvbeDor.Service.Get<IAPService>().LocalizedPriceLoading == true )
            {
                yield return new WaitForSeconds( 0.2f );
            }
        }

        // If loading ended without LocalizedPriceLoaded, no items are built and nothing tries
        // again.
        if( EvbeDor.Service.Get<IAPService>().LocalizedPriceLoaded == true )
        {
            SetupIAPPanel( null );
        }

        yield return null;
    }
    
    void SetupIAPPanel(object[] param)
    {
        this.StartTask( SetupIAPPanel() );
    }

    /// <summary>
    /// Builds one item per IAPObject; the store's localized title and price are used when the store
    /// knows the product, otherwise the service's own name and price.
    /// </summary>
    IEnumerator SetupIAPPanel()
    {
        List<IAPObject> IAPObjectList = EvbeDor.Service.Get<IAPService>().IAPObjectList;
        foreach( IAPObject obj in IAPObjectList )
        {
            GameObject IAPItem = NGUITools.AddChild( this.gameObject, Resources.Load("Shop/IAPItem") as GameObject );
            AppstoreItem item = EvbeDor.Service.Get<IAPService>().getItemWithProductID( obj.ProductID );
            if( item != null )
            {
                IAPItem.GetComponent<IAPItemObject>().m_labelName.text = item.localizedTitle;
                IAPItem.GetComponent<IAPItemObject>().m_labelPrice.text = item.localizedPriceString;
                IAPItem.GetComponent<IAPItemObject>().m_productId = obj.ProductID;
            }
            else
            {
                IAPItem.GetComponent<IAPItemObject>().m_labelName.text = obj.Name;
                IAPItem.GetComponent<IAPItemObject>().m_labelPrice.text = obj.Price;
                IAPItem.GetComponent<IAPItemObject>().m_productId = obj.ProductID;
            }

            IAPItem.transform.localScale = new Vector3(0.77f, 0.77f, 1);
            // Uses the new item's own layer and spreads it to every child.
            GameUtility.SetLayerRecursively(IAPItem, (BH6Constants.GameLayer)IAPItem.layer);
        }
        
        this.gameObject.GetComponent<UIGrid>().Reposition();

        // One frame passes after Reposition before the completion log.
        yield return null;
        
        Debug.Log("Product List Load Complete");
    }

    /// <summary>
    /// param[0] is the success flag; on success param[1] is the IAPObject bought, on failure it is
    /// a message string.
    /// </summary>
    void IAPPurchaseDone( object[] param )
    {
        EvbeDor.Service.Get<PopupService>().HidePolling();

        bool purchaseSucceeded = (bool)param[0];

        if( purchaseSucceeded == true )
        {
            IAPObject obj = (IAPObject)param[1];
            int amount = obj.Amount;
            
            GamePlayer player = GameUtility.GetGamePlayer();
            // Crediting comes before the deduction, so the hero power price is paid out of the new
            // balance.
            player.AddPremiumCurrency( amount );

            int heroPowerValue = 0;

            // TryGetValue sets heroPowerValue to 0 when the key is missing, so without a hero
            // power buy the full amount is reported below.
            if( m_purchaseForHeroPower == true && m_heroPowerKey > 0
                && BH6Constants.SHOP_HERO_POWER_PRICE_LIST.TryGetValue( m_heroPowerKey, out heroPowerValue ) == true )
            {
                player.DeductPremiumCurrency( heroPowerValue );
                // AddHeroPower receives the key, which is the quantity in the price list.
                player.AddHeroPower( m_heroPowerKey );
            }

            // Marks the player as changed, then refreshes the HUD to show the new balances.
            player.IsDirty = true;
            EvbeDor.Service.Get<HUDService>().RefreshHUD();

            if( m_purchaseForHeroPower == true )
            {
                // Reports the currency left over, for example 200 bought minus a 150 price gives
                // 50.
                EvbeDor.Service.Get<PopupService>().ShowShopSuccessPopupForHeroPowerAndIAP( m_heroPowerKey, amount - heroPowerValue, delegate ( object[] action ) {
                    EvbeDor.Service.Get<PopupService>().CloseAllPopups();

                    if( ShopBuyIAPPopupHandler.closeCallback != null )
                    {
                        ShopBuyIAPPopupHandler.closeCallback.InvokeEvent();
                    }
                });
            }
            else
            {
                EvbeDor.Service.Get<PopupService>().ShowShopSuccessPopup( ShopConfirmationType.IAP, amount, delegate ( object[] action ) {
                    EvbeDor.Service.Get<PopupService>().CloseAllPopups();

                    if( ShopBuyIAPPopupHandler.closeCallback != null )
                    {
                        ShopBuyIAPPopupHandler.closeCallback.InvokeEvent();
                    }
                });
            }
        }
        else
        {
            string msg = (string)param[1];
            
            // A failure with an empty message shows no popup; only the polling popup has been
            // hidden.
            if( string.IsNullOrEmpty( msg ) == false )
            {
                EvbeDor.Service.Get<PopupService>().ShowGeneralPopup( Text.Get("POPUP_SHOP_PURCHASE_IAP_FAIL_TITLE"),
                    Text.Get("POPUP_SHOP_PURCHASE_IAP_FAIL_DESCRIPTION"), ErrorType.OtherErrors,
                    Text.Get("BUTTON_OK"), delegate ( object[] action ) {
                        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                    }
                );
            }
        }
    }
    #endregion
}
