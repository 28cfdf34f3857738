// The general message popup: a title, a message and one or two buttons.
using UnityEngine;
using EvbeDor;

/// <summary>
/// A button with an action runs it, and the action closes the popup when it should (most call
/// PopupService.CloseTopestPopup). A button without an action closes the popup, and so does every
/// button when autoClose is set, before its action runs. The second button shows only when it
/// has a name.
/// </summary>
public class GeneralPopupHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_messageLabel;
	[SerializeField] private GameObject m_button1;
	[SerializeField] private UILabel m_button1Label;
	[SerializeField] private GameObject m_button2;
	[SerializeField] private UILabel m_button2Label;
	[SerializeField] private GameObject m_notEnoughCoinsIcon;

	private GalnovoAction m_action1;
	private GalnovoAction m_action2;
	private bool m_autoClose;

	public void Init(string title, string message, ErrorType errorType, string buttonName1, GalnovoAction buttonAction1,
		string buttonName2, GalnovoAction buttonAction2, bool autoClose)
	{
		m_titleLabel.text = title;
		m_messageLabel.text = message;
		m_action1 = buttonAction1;
		m_action2 = buttonAction2;
		m_autoClose = autoClose;
		if (m_notEnoughCoinsIcon != null)
		{
			m_notEnoughCoinsIcon.SetActive(errorType == ErrorType.NotEnoughCoins);
		}

		m_button1Label.text = string.IsNullOrEmpty(buttonName1) ? Text.Get("BUTTON_OK") : buttonName1;
		UIEventListener.Get(m_button1).onClick += OnButton1Clicked;

		bool second = !string.IsNullOrEmpty(buttonName2);
		m_button2.SetActive(second);
		if (second)
		{
			m_button2Label.text = buttonName2;
			UIEventListener.Get(m_button2).onClick += OnButton2Clicked;
		}
	}

	private void OnButton1Clicked(GameObject button)
	{
		Press(m_action1);
	}

	private void OnButton2Clicked(GameObject button)
	{
		Press(m_action2);
	}

	private void Press(GalnovoAction action)
	{
		if (m_autoClose || action == null)
		{
			Service.Get<PopupService>().CloseTopestPopup();
		}
		action.InvokeEvent();
	}
}
