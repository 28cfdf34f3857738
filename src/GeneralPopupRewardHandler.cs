// The reward popup: a title, a message, a row of rewards and a button that closes it.
using UnityEngine;
using EvbeDor;

/// <summary>
/// Each reward is a copy of m_rewardTemplate (a GeneralRewardItem, kept hidden) under
/// m_rewardRow, the row centred and m_rewardSpacing apart. The button closes the popup and then
/// runs the action.
/// </summary>
public class GeneralPopupRewardHandler : MonoBehaviour
{
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_messageLabel;
	[SerializeField] private GameObject m_button;
	[SerializeField] private UILabel m_buttonLabel;
	[SerializeField] private GameObject m_rewardRow;
	[SerializeField] private GeneralRewardItem m_rewardTemplate;
	[SerializeField] private float m_rewardSpacing = 120f;

	private GalnovoAction m_action;
	private bool m_pressed;

	public void Init(GalnovoAction action, string title, string message, string buttonName, CustomReward[] objList)
	{
		m_action = action;
		m_titleLabel.text = title;
		m_messageLabel.text = message;
		m_buttonLabel.text = string.IsNullOrEmpty(buttonName) ? Text.Get("BUTTON_OK") : buttonName;
		UIEventListener.Get(m_button).onClick += OnButtonClicked;

		m_rewardTemplate.gameObject.SetActive(false);
		int count = objList == null ? 0 : objList.Length;
		for (int i = 0; i < count; i++)
		{
			GameObject item = NGUITools.AddChild(m_rewardRow, m_rewardTemplate.gameObject);
			item.transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * m_rewardSpacing, 0f, 0f);
			item.GetComponent<GeneralRewardItem>().SetData(objList[i].type, objList[i].data);
		}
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
