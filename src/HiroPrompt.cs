using UnityEngine;
using EvbeDor;

/// <summary>
/// The tutorial dialogue (popup HiroPrompt_Popup): Hiro speaks the current line of a lesson. It
/// hands itself to TutorialService on Awake, and the lesson's screens move it on and back through
/// the service. Line n of a lesson is the text key "TUTORIAL_&lt;step&gt;_&lt;n&gt;" (step is the
/// TutorialService.TUTORIALSTEP number); of the gacha lesson (m_forGacha) "TUTORIAL_GACHA_&lt;n&gt;".
/// m_arrows[n] points at what line n asks the player to tap and m_pointer at the unit the lesson
/// names (TutorialService.ArrowPosition, once set); they show while enabled and not hidden. The
/// close button closes the prompt and raises ON_CLOSE.
/// </summary>
public class HiroPrompt : MonoBehaviour
{
	[SerializeField] private GameObject m_dialogue;
	[SerializeField] private UILabel m_text;
	[SerializeField] private GameObject[] m_arrows;
	[SerializeField] private GameObject m_pointer;

	public bool m_forGacha;

	public static GalnovoAction ON_CLOSE;

	private int m_progress;
	private bool m_arrowsEnabled = true;
	private bool m_arrowsHidden;

	void Awake()
	{
		Service.Get<TutorialService>().InitDialogue(this);
	}

	public void SetText()
	{
		ShowLine("TUTORIAL_" + (int)Service.Get<TutorialService>().CurrentTutorialStep + "_" + m_progress);
	}

	public void SetGachaText()
	{
		ShowLine("TUTORIAL_GACHA_" + m_progress);
	}

	public int GetProgress()
	{
		return m_progress;
	}

	public void ForwardProgress()
	{
		m_progress++;
		Refresh();
	}

	/// <summary>
	/// Goes back one line; the first line stays.
	/// </summary>
	public void ReverseProgress()
	{
		if (m_progress > 0)
		{
			m_progress--;
		}
		Refresh();
	}

	public void EnableArrows(bool enable)
	{
		m_arrowsEnabled = enable;
		UpdateArrows();
	}

	/// <summary>
	/// value hides (true) or shows (false) the dialogue box; arrow makes the arrows follow it,
	/// otherwise they stay as they are.
	/// </summary>
	public void HideDialogue(bool value, bool arrow)
	{
		if (m_dialogue != null)
		{
			m_dialogue.SetActive(!value);
		}
		if (arrow)
		{
			m_arrowsHidden = value;
			UpdateArrows();
		}
	}

	private void Refresh()
	{
		if (m_forGacha)
		{
			SetGachaText();
		}
		else
		{
			SetText();
		}
	}

	private void ShowLine(string key)
	{
		if (m_text != null)
		{
			m_text.text = Text.Get(key);
		}
		UpdateArrows();
	}

	private void UpdateArrows()
	{
		bool show = m_arrowsEnabled && !m_arrowsHidden;
		if (m_arrows != null)
		{
			for (int i = 0; i < m_arrows.Length; i++)
			{
				if (m_arrows[i] != null)
				{
					m_arrows[i].SetActive(show && i == m_progress);
				}
			}
		}
		if (m_pointer != null)
		{
			Vector3 position = Service.Get<TutorialService>().ArrowPosition;
			m_pointer.SetActive(show && position != Vector3.zero);
			if (position != Vector3.zero)
			{
				m_pointer.transform.position = position;
			}
		}
	}

	private void OnCloseClicked()
	{
		ON_CLOSE.InvokeEvent();
		Service.Get<PopupService>().CloseTopestPopup(false);
	}
}
