// A friend's details: name, level, last login and their leader unit; closing runs the callback.
using UnityEngine;
using EvbeDor;

public class FriendDetailsPopupHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_levelLabel;
	[SerializeField] private UILabel m_lastLoginLabel;
	[SerializeField] private UILabel m_leaderNameLabel;
	[SerializeField] private UILabel m_leaderLevelLabel;
	[SerializeField] private UITexture m_leaderTexture;
	[SerializeField] private GameObject m_closeButton;

	/// <summary>
	/// Stored by Init and invoked by OnCloseClicked after the popup is closed.
	/// </summary>
	private GalnovoAction m_onClosed;
	/// <summary>
	/// Set on the first close, so further clicks neither close another popup nor run the callback
	/// again.
	/// </summary>
	private bool m_closed;

	public void Init(SocialPlayer player, GalnovoAction onPopupClosedAction)
	{
		m_onClosed = onPopupClosedAction;
		m_nameLabel.text = player.getDisplayName();
		m_levelLabel.text = Text.Get("LV") + " " + player.playerLevel;
		m_lastLoginLabel.text = GameUtility.ConvertLongToDateText(player.lastLoginTime, true) + " " + Text.Get("QUEST_PB_TIME_SUFFIX");
		m_leaderTexture.mainTexture = GameUtility.GetIconThumbnailTextureForUnit(player.leaderCard);

		// A player with no leader card leaves the leader's name and level labels empty.
		Unit leader = player.leaderCard;
		MUnit meta = leader == null ? null : leader.getMetaUnit();
		m_leaderNameLabel.text = meta == null ? string.Empty : Text.Get(meta.UnitName);
		m_leaderLevelLabel.text = leader == null ? string.Empty : Text.Get("BM_UDD_LEVEL") + " " + leader.GetCurrentLevel();

		// Each Init call adds the handler again; m_closed still limits the close to one.
		UIEventListener.Get(m_closeButton).onClick += OnCloseClicked;
	}

	private void OnCloseClicked(GameObject button)
	{
		if (m_closed)
		{
			return;
		}
		m_closed = true;
		Service.Get<PopupService>().CloseTopestPopup();
		m_onClosed.InvokeEvent();
	}
}
