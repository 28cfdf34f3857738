using UnityEngine;

/// <summary>
/// The busy indicator that PopupService.ShowPolling puts over a screen while a server call runs.
/// SetPollingText shows the text beside it; with no text the label is hidden.
/// </summary>
public class PollingHandler : MonoBehaviour
{
	[SerializeField]
	private UILabel m_label;

	public void SetPollingText(string text)
	{
		if (m_label != null)
		{
			m_label.text = text;
			m_label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		}
	}
}
