/*
 * Displays one purchasable bundle in the shop list and forwards its button clicks. Refresh fills
 * the name, price and purchase-limit labels from m_bundleObject, then picks at most one timed
 * display. A triggered event is checked first, then a promotion tested against the shop service's
 * last bundle update time, then a plain time-limited event. Clicks raise static events with the
 * bundle as the argument, so a listener elsewhere carries out the purchase or shows the info.
 */
using UnityEngine;

using EvbeDor;
using UnityExtensions;

public class BundleItemObject : MonoBehaviour
{
    
    [SerializeField] private GameObject m_purchaseButton;
    [SerializeField] private GameObject m_infoButton;
    [SerializeField] private GameObject m_promoObject;
    [SerializeField] private GameObject m_timeLeftObject;
    [SerializeField] private GameObject m_originalCostObject;

    [SerializeField] private UILabel m_labelName;
    [SerializeField] private UILabel m_labelLimit;
    [SerializeField] private UILabel m_labelPrice;
    [SerializeField] private UILabel m_labelOriginalPrice;
    [SerializeField] private UILabel m_labelTimeLeft;
    [SerializeField] private UILabel m_labelPromo;
    [SerializeField] private UITexture m_icon;
    
    /// <summary>
    /// Must be set before Refresh; while it is null, Refresh and both click handlers return without
    /// doing anything.
    /// </summary>
    public BundleObject m_bundleObject;

    /// <summary>
    /// These events are static, so every listener hears clicks from every bundle item and tells
    /// them apart by the bundle passed as param[0].
    /// </summary>
    public static GalnovoAction OnBundleItemPurchaseButtonClicked;
    public static GalnovoAction OnBundleItemInfoButtonclicked;

    void Start()
    {
        // Subscribed once in Start and not removed in this class.
        UIEventListener.Get(m_purchaseButton).onClick += this.OnPurchaseButtonClicked;
        UIEventListener.Get(m_infoButton).onClick += this.OnInfoButtonClicked;
    }
    
    public void Refresh()
    {
        if( m_bundleObject == null )
        {
            return;
        }

        m_labelName.text = Text.Get( m_bundleObject.Name );
        m_labelPrice.text = m_bundleObject.Cost.ToString();
        
        // if the bundle is count limited, show count left
        if( m_bundleObject.GetPurchaseCountLeft() > 0 )
        {
            m_labelLimit.gameObject.SetActive( true );
            m_labelLimit.text = Text.Get( "BUNDLE_PURCHASE_LIMIT" ) + ": " + m_bundleObject.GetPurchaseCountLeft();
        }
        else
        {
            m_labelLimit.gameObject.SetActive( false );
        }
        
        // The order matters: a triggered event wins over a promotion, and a promotion wins over a
        // plain event. Each branch only switches objects on.
        if( m_bundleObject.IsEventTriggered )
        {
            // if the bundle is on special sale via battle failed
            m_timeLeftObject.SetActive( true );
            m_labelTimeLeft.text = m_bundleObject.GetEventTriggerTimeLeftAsString();
        }
        else if( m_bundleObject.IsOnPromotion( EvbeDor.Service.Get<ShopService>().m_bundleLastUpdateTime ) )
        {
            // if the bundle is on special sale
            m_labelPrice.text = m_bundleObject.PromoCost.ToString();
            // While a promotion shows the original cost next to it, the price label sits at this
            // fixed local position.
            m_labelPrice.gameObject.transform.localPosition = new Vector3( -26, 10, 0);
            m_originalCostObject.SetActive( true );
            m_labelOriginalPrice.text = m_bundleObject.Cost.ToString();

            m_promoObject.SetActive( true );
            m_timeLeftObject.SetActive( true );
            m_labelPromo.text = Text.Get( "BUNDLE_SALE" );
            m_labelTimeLeft.text = m_bundleObject.GetPromoTimeLeftAsString();
        }
        else if( m_bundleObject.IsEvent == true )
        {
            // is the bundle is special and time related
            m_timeLeftObject.SetActive( true );
            m_labelTimeLeft.text = m_bundleObject.GetTimeLeftAsString();
        }
    }

    public void OnPurchaseButtonClicked( GameObject param )
    {
        if( m_bundleObject ==  null )
        {
            return;
        }
        
        // The bundle arrives at listeners as the first entry of their object[] parameter.
        OnBundleItemPurchaseButtonClicked.InvokeEvent( m_bundleObject );
    }
    
    public void OnInfoButtonClicked( GameObject param )
    {
        if( m_bundleObject ==  null )
        {
            return;
        }
        
        OnBundleItemInfoButtonclicked.InvokeEvent( m_bundleObject );
    }
}
