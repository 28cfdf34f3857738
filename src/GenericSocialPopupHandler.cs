// Asks about another player (add, accept, reject): the player's card and two buttons.
using UnityEngine;
using EvbeDor;

/// <summary>
/// Either button closes the popup and then runs its action; a button without a name is hidden.
/// </summary>
public class GenericSocialPopupHandler : MonoBehaviour
{
	/// <summary>
	/// Init fills a player card from a SocialPlayer (name, level, last login time with a suffix,
	/// leader unit thumbnail) and stores one action per button. Both click handlers go through
	/// Press, where the shared m_pressed flag lets only the first press in this popup's life do
	/// anything.
	/// </summary>
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_levelLabel;
	[SerializeField] private UILabel m_lastLoginLabel;
	[SerializeField] private UITexture m_leaderTexture;
	[SerializeField] private GameObject m_okButton;
	[SerializeField] private UILabel m_okButtonLabel;
	[SerializeField] private GameObject m_cancelButton;
	[SerializeField] private UILabel m_cancelButtonLabel;

	private GalnovoAction m_okAction;
	private GalnovoAction m_cancelAction;
	/// <summary>
	/// Shared by both buttons, so once either is pressed, the other is ignored too.
	/// </summary>
	private bool m_pressed;

	public void Init(string title, SocialPlayer player, string okButtonName, GalnovoAction okAction, string cancelButtonName, GalnovoAction cancelAction)
	{
		m_titleLabel.text = title;
		m_nameLabel.text = player.getDisplayName();
		// Level 12 gives the LV text, a space, then "12".
		m_levelLabel.text = Text.Get("LV") + " " + player.playerLevel;
		m_lastLoginLabel.text = GameUtility.ConvertLongToDateText(player.lastLoginTime, true) + " " + Text.Get("QUEST_PB_TIME_SUFFIX");
		m_leaderTexture.mainTexture = GameUtility.GetIconThumbnailTextureForUnit(player.leaderCard);

		m_okAction = okAction;
		m_cancelAction = cancelAction;
		// Each label is set even when its button is hidden; a null name simply leaves that label
		// empty.
		m_okButton.SetActive(!string.IsNullOrEmpty(okButtonName));
		m_okButtonLabel.text = okButtonName;
		m_cancelButton.SetActive(!string.IsNullOrEmpty(cancelButtonName));
		m_cancelButtonLabel.text = cancelButtonName;
		// Each Init adds another listener, and m_pressed makes any repeated call return early.
		UIEventListener.Get(m_okButton).onClick += OnOkClicked;
		UIEventListener.Get(m_cancelButton).onClick += OnCancelClicked;
	}

	private void OnOkClicked(GameObject button)
	{
		Press(m_okAction);
	}

	private void OnCancelClicked(GameObject button)
	{
		Press(m_cancelAction);
	}

	private void Press(GalnovoAction action)
	{
		if (m_pressed)
		{
			return;
		}
		m_pressed = true;
		Service.Get<PopupService>().CloseTopestPopup();
		action.InvokeEvent();
	}
}
