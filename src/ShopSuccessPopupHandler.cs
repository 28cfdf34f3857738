/*
 * Fills a purchase-success popup and passes its OK click to a callback from the caller. Init shows
 * the single panel with a localized title, a per-type message or count line, and an icon.
 * InitForHeroPowerAndIAP shows the double panel with one line for premium currency and one for
 * hero power. Each init hooks only its own panel's OK button, so the visible panel is the one that
 * responds.
 */
using UnityEngine;
using UnityExtensions;

public class ShopSuccessPopupHandler : MonoBehaviour
{
	private GalnovoAction m_okCallback = null;

	[SerializeField]
	private ShopConfirmationType m_type;

	[SerializeField]
	private GameObject m_singlePanel;
	[SerializeField]
	private GameObject m_doublePanel;
	[SerializeField]
	private UITexture m_icon;
	[SerializeField]
	private UILabel m_titleLabel;
	[SerializeField]
	private UILabel m_okButtonLabel;
	[SerializeField]
	private UILabel m_incrementLabel;
	[SerializeField]
	private GameObject m_okButton;
	[SerializeField]
	private UILabel m_doublePanelTitleLabel;
	[SerializeField]
	private UILabel m_doublePanelIncrementLabel1;
	[SerializeField]
	private UILabel m_doublePanelIncrementLabel2;
	[SerializeField]
	private UILabel m_doublePanelOKButtonLabel;
	[SerializeField]
	private GameObject m_doublePanelOKButton;	

	/// <summary>
	/// quantity appears only in the count line; the Energy message does not use it.
	/// </summary>
	public void Init(ShopConfirmationType type, int quantity, GalnovoAction okCallback = null)
	{
		m_type = type;
		UIEventListener.Get(m_okButton).onClick += OnOKButtonClicked;

		m_okCallback = okCallback;

		// The two panels are exclusive, and InitForHeroPowerAndIAP sets them the other way round.
		m_singlePanel.SetActive(true);
		m_doublePanel.SetActive(false);
		
		m_titleLabel.text = Text.Get("POPUP_SHOP_PURCHASE_SUCCESS_TITLE");
		
		// A type with no branch leaves the increment label and icon unchanged.
		if (m_type == ShopConfirmationType.Energy)
		{
			m_incrementLabel.text = Text.Get("POPUP_SHOP_RESTORE_ENERGY_SUCCESS_MESSAGE");
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_energy");
		}
		else if (m_type == ShopConfirmationType.InventoryCapacity)
		{
			// The count line is the localized name, then " x", then the quantity, so a quantity of
			// 3 ends in "x3".
			m_incrementLabel.text = Text.Get("GENERAL_INVENTORY_CAPACITY") + " x" + quantity.ToString();
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_inventoryspace");
		}
		else if (m_type == ShopConfirmationType.FriendCapacity)
		{
			m_incrementLabel.text = Text.Get("GENERAL_FRIEND_CAPACITY") + " x" + quantity.ToString();
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_add_friend_slot");
		}
		else if (m_type == ShopConfirmationType.HeroPower)
		{
			m_incrementLabel.text = Text.Get("GENERAL_HERO_POWER") + " x" + quantity.ToString();
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_heropower");
		}
		else if (m_type == ShopConfirmationType.IAP)
		{
			m_incrementLabel.text = Text.Get("GENERAL_PREMIUM_CURRENCY") + " x" + quantity.ToString();
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
		}
		
		m_icon.MakePixelPerfect();
		
		m_okButtonLabel.text =  Text.Get("BUTTON_OK");
	}

	public void InitForHeroPowerAndIAP(int heroPowerQuantity, int iapQuantity, GalnovoAction okCallback = null)
	{
		m_type = ShopConfirmationType.HeroPowerAndIAP;
		// The double panel has its own OK button, wired to the same handler.
		UIEventListener.Get(m_doublePanelOKButton).onClick += OnOKButtonClicked;

		m_okCallback = okCallback;

		m_singlePanel.SetActive(false);
		m_doublePanel.SetActive(true);

		m_doublePanelTitleLabel.text = Text.Get("POPUP_SHOP_PURCHASE_SUCCESS_TITLE");
		m_doublePanelOKButtonLabel.text =  Text.Get("BUTTON_OK");
		// Premium currency goes on the first line and hero power on the second, the reverse of the
		// parameter order.
		m_doublePanelIncrementLabel1.text = Text.Get("GENERAL_PREMIUM_CURRENCY") + " x" + iapQuantity.ToString();
		m_doublePanelIncrementLabel2.text = Text.Get("GENERAL_HERO_POWER") + " x" + heroPowerQuantity.ToString();
	}

	private void OnOKButtonClicked(GameObject param)
	{
		if (m_okCallback != null)
		{
			m_okCallback.InvokeEvent();
		}
	}
}
