// Leads a tutorial battle step by step: each step's popup tells the player what to do next.
using UnityEngine;

/// <summary>
/// steps holds the popup of each step in order (named after what it asks, e.g. "TapSkill" or
/// "ConfirmSkill"). While a step's popup is up the tutorial blocks other actions; the player closes
/// it (OnPopupClosed) to get the board back. Past the last step the battle plays freely.
/// currentNode is the tutorial battle this is; winning it records the node on the player.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public TutorialNode currentNode;
	public bool disableHud;
	public GameObject[] steps;

	private int m_step;

	private GameObject CurrentPopup
	{
		get { return IsTutorialHasSequence() ? steps[m_step] : null; }
	}

	public bool IsTutorialHasSequence()
	{
		return steps != null && m_step < steps.Length;
	}

	public bool IsTutorialBlocking()
	{
		GameObject popup = CurrentPopup;
		return popup != null && popup.activeSelf;
	}

	public void ShowTutorialPopup()
	{
		GameObject popup = CurrentPopup;
		if (popup != null)
		{
			popup.SetActive(true);
		}
	}

	/// <summary>Hides the current step's popup; with a name, only if the popup has that name.</summary>
	public void HideTutorialPopup(string popupName = null)
	{
		GameObject popup = CurrentPopup;
		if (popup != null && (string.IsNullOrEmpty(popupName) || popup.name == popupName))
		{
			popup.SetActive(false);
		}
	}

	/// <summary>On to the next step (or back one, when a skill popup was cancelled).</summary>
	public void IncrementTutorialStep(bool forward = true)
	{
		HideTutorialPopup();
		m_step = forward ? m_step + 1 : Mathf.Max(0, m_step - 1);
	}

	/// <summary>The player closed the step's popup: the board takes moves again.</summary>
	public void OnPopupClosed()
	{
		HideTutorialPopup();
		PuzzleMain puzzle = FindObjectOfType(typeof(PuzzleMain)) as PuzzleMain;
		if (puzzle != null)
		{
			puzzle.AddInput();
		}
	}
}
