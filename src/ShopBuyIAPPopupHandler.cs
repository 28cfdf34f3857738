/*
 * Popup that shows the localized in-app purchase title along with the player's hero power and
 * premium currency, filled once in Start. Its close button closes the topmost popup. When the
 * child scroll panel reports a hero-power purchase, it also fires the static closeCallback.
 */
using UnityEngine;
using UnityExtensions;

public class ShopBuyIAPPopupHandler : MonoBehaviour
{
	public static GalnovoAction closeCallback;

	[SerializeField]
	private UILabel m_titleLabel;
	[SerializeField]
	private UILabel m_heroPowerValueLabel;
	[SerializeField]
	private UILabel m_premiumCurrencyValueLabel;
	[SerializeField]
	private GameObject m_closeButton;
	
    private void Start()
    {
        UIEventListener.Get(m_closeButton).onClick = OnCloseButtonClicked;

		m_titleLabel.text = Text.Get("SHOP_MAIN_LIST_IAP");
        m_heroPowerValueLabel.text = GameUtility.GetGamePlayer().hero_power.ToString();
        m_premiumCurrencyValueLabel.text = GameUtility.GetGamePlayer().premium_currency.ToString();
    }

    private void OnCloseButtonClicked(GameObject param)
    {
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);

        // The panel is found by path under this object, and if it is missing the callback is
        // skipped.
        Transform iapScrollPanel = this.transform.Find("Panel/ScrollPanel");
        if (iapScrollPanel != null){
            if (iapScrollPanel.GetComponent<IAPScrollPanel>().IsPurchaseForHeroPower)
            {
                if (closeCallback != null)
                    closeCallback.InvokeEvent();
            }
        }
    }
}
