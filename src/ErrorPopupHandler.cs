// The error popup: a title, a message and one button that closes it and then runs the action.
using UnityEngine;
using EvbeDor;

public class ErrorPopupHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_messageLabel;
	[SerializeField] private GameObject m_button;
	[SerializeField] private UILabel m_buttonLabel;
	[SerializeField] private GameObject m_notEnoughCoinsIcon;

	private GalnovoAction m_action;
	private bool m_pressed;

	/// <summary>
	/// An empty button name reads OK. The button acts once.
	/// </summary>
	public void Init(GalnovoAction action, string title, string message, string buttonName, ErrorType errorType)
	{
		m_action = action;
		m_titleLabel.text = title;
		m_messageLabel.text = message;
		m_buttonLabel.text = string.IsNullOrEmpty(buttonName) ? Text.Get("BUTTON_OK") : buttonName;
		if (m_notEnoughCoinsIcon != null)
		{
			m_notEnoughCoinsIcon.SetActive(errorType == ErrorType.NotEnoughCoins);
		}
		UIEventListener.Get(m_button).onClick += OnButtonClicked;
	}

	private void OnButtonClicked(GameObject button)
	{
		if (m_pressed)
		{
			return;
		}
		m_pressed = true;
		Service.Get<PopupService>().CloseTopestPopup();
		m_action.InvokeEvent();
	}
}
