// A special event's page: its name, the time left and a button that sets out on its level.
using UnityEngine;
using EvbeDor;

public class EventsLevelHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_timeLeftLabel;
	[SerializeField] private GameObject m_startButton;
	[SerializeField] private GameObject m_closeButton;

	private MEventData m_data;
	private bool m_launchShop;

	public void SetData(MEventData data)
	{
		m_data = data;
		m_nameLabel.text = Text.Get(data._nm);
		m_timeLeftLabel.text = GameUtility.ConvertLongToDateText(data.end_time, false);
		UIEventListener.Get(m_startButton).onClick += OnStartClicked;
		if (m_closeButton != null)
		{
			UIEventListener.Get(m_closeButton).onClick += OnCloseClicked;
		}
	}

	/// <summary>
	/// Like a quest level: the energy check first (it shows its own popup), then the event level
	/// becomes the current quest and the battle selection opens.
	/// </summary>
	private void OnStartClicked(GameObject button)
	{
		MLevelStats level = GameUtility.GetMetaManager().GetMetaObject(m_data.level_id, GameConstant.TABLE_LEVEL_STATS) as MLevelStats;
		if (level == null || GameUtility.BattleReqCheck(level.CostStamina, out m_launchShop))
		{
			return;
		}
		QuestStatus.m_currentlID = m_data.level_id;
		QuestStatus.isEvent = true;
		Service.Get<PopupService>().CloseTopestPopup();
		Service.Get<PopupService>().ShowBattleSelect();
	}

	private void OnCloseClicked(GameObject button)
	{
		Service.Get<PopupService>().CloseTopestPopup();
	}
}
