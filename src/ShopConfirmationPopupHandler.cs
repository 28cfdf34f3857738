/*
 * Fills a buy-confirmation popup for one shop purchase type and passes the buy and cancel clicks
 * to callbacks from the caller. Init must run before the popup is usable. It stores the callbacks,
 * hooks the buttons, picks the description and icon by type, and writes the cost and button
 * captions. It then starts a coroutine that positions the buy button's label group from its
 * measured width.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;
	
public class ShopConfirmationPopupHandler : MonoBehaviour
{
	[SerializeField]
	private ShopConfirmationType m_type;

	[SerializeField]
	private UITexture m_icon;
	[SerializeField]
	private UILabel m_titleLabel;
	[SerializeField]
	private UILabel m_descriptionLabel;
	[SerializeField]
	private UILabel m_buyButtonLabel;
	[SerializeField]
	private UILabel m_buyButtonCostLabel;
	[SerializeField]
	private UILabel m_cancelButtonLabel;
	[SerializeField]
	private GameObject m_buyButton;
	[SerializeField]
	private GameObject m_cancelButton;
	[SerializeField]
	private GameObject m_labelObject;
	
	private GalnovoAction m_cancelCallback = null;
	private GalnovoAction m_buyCallback = null;
	
	/// <summary>
	/// quantity and totalCost feed the description format string, and totalCost also goes on the
	/// buy button; a null callback makes its button do nothing.
	/// </summary>
	public void Init(ShopConfirmationType type, int quantity, int totalCost, string title = "", GalnovoAction cancelCallback = null, GalnovoAction buyCallback = null)
	{
		m_type = type;
		
		UIEventListener.Get(m_buyButton).onClick += OnBuyButtonClicked;
		UIEventListener.Get(m_cancelButton).onClick += OnCancelButtonClicked;
		
		m_buyCallback = buyCallback;
		m_cancelCallback = cancelCallback;
		
		// Each branch passes totalCost as {0} and quantity as {1}; a type with no branch, such as
		// HeroPowerAndIAP, leaves the description and icon as they were.
		if (m_type == ShopConfirmationType.Energy)
		{
			m_descriptionLabel.text = string.Format(Text.Get("POPUP_SHOP_RESTORE_ENERGY"), totalCost, quantity);
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_energy");
		}
		else if (m_type == ShopConfirmationType.InventoryCapacity)
		{
			m_descriptionLabel.text = string.Format(Text.Get("POPUP_SHOP_INCREASE_INVENTORY_CAPACITY"), totalCost, quantity);
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_inventoryspace");
		}
		else if (m_type == ShopConfirmationType.FriendCapacity)
		{
			m_descriptionLabel.text = string.Format(Text.Get("POPUP_SHOP_INCREASE_FRIEND_CAPACITY"), totalCost, quantity);
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_add_friend_slot");
		}
		else if (m_type == ShopConfirmationType.HeroPower)
		{
			m_descriptionLabel.text = string.Format(Text.Get("POPUP_SHOP_BUY_HERO_POWER"), totalCost, quantity);
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_heropower");
		}
		else if (m_type == ShopConfirmationType.IAP)
		{
			m_descriptionLabel.text = string.Format(Text.Get("POPUP_SHOP_BUY_PREMIUM_CURRENCY"), totalCost, quantity);
			m_icon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
		}
		
		// Resizes the widget to the texture just loaded.
		m_icon.MakePixelPerfect();
		
		m_titleLabel.text = title;
		m_buyButtonCostLabel.text = totalCost.ToString();
		m_cancelButtonLabel.text = Text.Get ("BUTTON_CANCEL");
		m_buyButtonLabel.text = Text.Get ("BUTTON_BUY");

		// With an empty title the icon is moved to local y = 70.
		if (title.Equals(string.Empty, StringComparison.OrdinalIgnoreCase))
		{
			m_icon.transform.localPosition = new Vector3(0.0f, 70.0f, 0.0f);
		}
		
		this.StartCoroutine("AdjustButtonLabel");
	}

	private IEnumerator AdjustButtonLabel()
	{
		// pixelsize of button between the label
		float labelObjectWidth = NGUIMath.CalculateRelativeWidgetBounds(m_labelObject.transform).size.x;
		// Takes half the gap between a 270-pixel span and the measured width, then shifts by -30.
		// A width of 200 gives 35 - 30 = 5, and a width of 300 gives 15 - 30 = -15, because Abs
		// makes both gaps positive.
		float diff1 = Math.Abs(270 - (int)labelObjectWidth) * 0.5f;
		
		m_labelObject.transform.localPosition = new Vector3(diff1 - 30.0f, 0.0f, 0.0f);

		yield return null;
	}
	
	private void OnCancelButtonClicked(GameObject param)
	{
		if (m_cancelCallback != null)
		{
			m_cancelCallback.InvokeEvent();
		}
	}
	
	private void OnBuyButtonClicked(GameObject param)
	{
		if (m_buyCallback != null)
		{
			m_buyCallback.InvokeEvent();
		}
	}
}
