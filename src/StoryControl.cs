// The story popup: a chapter's title and text, closed by its button.
using UnityEngine;
using EvbeDor;

public class StoryControl : MonoBehaviour
{
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_storyLabel;
	[SerializeField] private GameObject m_closeButton;

	/// <summary>
	/// Chapter 3 reads CHAPTER_TITLE_0003 and CHAPTER_BODY_0003.
	/// </summary>
	public void Init(int chapter)
	{
		m_titleLabel.text = Text.Get("CHAPTER_TITLE_" + chapter.ToString("d4"));
		m_storyLabel.text = Text.Get("CHAPTER_BODY_" + chapter.ToString("d4"));
		UIEventListener.Get(m_closeButton).onClick += OnCloseClicked;
	}

	private void OnCloseClicked(GameObject button)
	{
		Service.Get<PopupService>().CloseTopestPopup();
	}
}
