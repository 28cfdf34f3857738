/*
 * One chapter entry in the story list. Init sets its chapter and title and shows an unread marker
 * from the player's mission log; a click raises a static event with the chapter.
 */
using UnityEngine;
using UnityExtensions;
using EvbeDor;

public class StoryListButton : MonoBehaviour {
	
	public int m_chapter;
	[SerializeField]
	private UILabel m_label;
	[SerializeField]
	private GameObject m_button;
	[SerializeField]
	private UILabel m_buttonLabel;
	[SerializeField]
	private GameObject m_readIndicator;
	
	public static GalnovoAction OnStoryListButtonClicked;
	
	// Use this for initialization
	void Start () {	
		
	}
	
	public void Init(int chapter) {
		// Each Init call adds another click handler, so Init is meant to run once per button.
		UIEventListener.Get (m_button).onClick += OnButtonClick;
		m_chapter = chapter;
		m_label.text = Text.Get ("CHAPTER_TITLE_" + m_chapter.ToString("d4"));
		m_buttonLabel.text = Text.Get ("BUTTON_DETAIL");
		
		// The marker is only turned on here, for a chapter recorded as Unread; otherwise it keeps
		// its current state.
		if (GameUtility.GetGamePlayer().missionLogDict.ContainsKey(m_chapter) && GameUtility.GetGamePlayer().missionLogDict[m_chapter] == GameParameters.MissionLogStatus.Unread) {
			m_readIndicator.SetActive(true);
		}
	}

	void OnButtonClick(GameObject param) {
		OnStoryListButtonClicked.InvokeEvent(m_chapter);
		// Hides the marker on this button only; the player's mission log status is not changed
		// here.
		m_readIndicator.SetActive(false);
	}
}
