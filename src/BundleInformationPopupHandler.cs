// A shop bundle's details, with buy and close buttons.
using UnityEngine;
using EvbeDor;

/// <summary>
/// Buy closes the popup and runs the purchase action with the bundle as its value; close closes
/// it and runs the close action.
/// </summary>
public class BundleInformationPopupHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_priceLabel;
	[SerializeField] private UILabel m_limitLabel;
	[SerializeField] private GameObject m_purchaseButton;
	[SerializeField] private UILabel m_purchaseButtonLabel;
	[SerializeField] private GameObject m_closeButton;

	private BundleObject m_bundle;
	private GalnovoAction m_purchaseAction;
	private GalnovoAction m_closeAction;
	private bool m_pressed;

	public void Init(BundleObject bundleObject, GalnovoAction purchaseAction, GalnovoAction closeAction)
	{
		m_bundle = bundleObject;
		m_purchaseAction = purchaseAction;
		m_closeAction = closeAction;
		m_nameLabel.text = Text.Get(bundleObject.Name);
		m_priceLabel.text = bundleObject.Cost.ToString();
		int left = bundleObject.GetPurchaseCountLeft();
		m_limitLabel.text = left > 0 ? Text.Get("BUNDLE_PURCHASE_LIMIT") + ": " + left : string.Empty;
		m_purchaseButtonLabel.text = Text.Get("BUTTON_BUY");
		UIEventListener.Get(m_purchaseButton).onClick += OnPurchaseClicked;
		UIEventListener.Get(m_closeButton).onClick += OnCloseClicked;
	}

	private void OnPurchaseClicked(GameObject button)
	{
		if (Close())
		{
			m_purchaseAction.InvokeEvent(m_bundle);
		}
	}

	private void OnCloseClicked(GameObject button)
	{
		if (Close())
		{
			m_closeAction.InvokeEvent();
		}
	}

	private bool Close()
	{
		if (m_pressed)
		{
			return false;
		}
		m_pressed = true;
		Service.Get<PopupService>().CloseTopestPopup();
		return true;
	}
}
