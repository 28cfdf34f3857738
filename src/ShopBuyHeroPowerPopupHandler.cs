// The hero power shop opened from a battle; its close button ends it and tells the opener.
using UnityEngine;
using EvbeDor;

/// <summary>
/// closeCallback is set by whoever opens the popup and runs when it is done: by the close
/// button here, and by the shop after a hero power purchase made from the battle.
/// </summary>
public class ShopBuyHeroPowerPopupHandler : MonoBehaviour
{
	public static GalnovoAction closeCallback;

	[SerializeField] private GameObject m_closeButton;

	void Start()
	{
		UIEventListener.Get(m_closeButton).onClick += OnCloseClicked;
	}

	private void OnCloseClicked(GameObject button)
	{
		Service.Get<PopupService>().CloseTopestPopup();
		closeCallback.InvokeEvent();
	}
}
