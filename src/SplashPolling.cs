/*
 * Animates a splash loading screen. A coroutine started by StartLoading cycles zero to two dots
 * after the loading text every half second until EndLoading clears the flag. Meanwhile Update
 * moves the progress slider up toward the target set by SetProgress and shows a random loading tip
 * every three seconds. The slider and the tips advance only once SetProgressBarOpacity has set the
 * alpha to 1 or more.
 */
using UnityEngine;
using UnityExtensions;

public class SplashPolling : MonoBehaviour
{
	[SerializeField]
	private UILabel m_loading_text;

	[SerializeField]
	private UISlider m_progress;

	[SerializeField]
	private UILabel m_progress_text;

	private readonly float DELAY = 0.5f;

	private readonly float HINT_DELAY = 3f;

	[SerializeField]
	private UILabel m_hint;

	private int m_hintLength;

	private float m_hint_time;

	private int frame;

	private string m_text;

	private bool b_animate;

	private float m_targetProgress;

	private float m_alpha;

	private void Awake()
	{
		m_text = Text.Get("SPLASH_LOADING");
		frame = 0;
	}

	public void StartLoading()
	{
		b_animate = true;
		this.StartTask(LoadAnimation());
	}

	public void SetText(string text)
	{
		m_text = text;
	}

	public void EndLoading()
	{
		b_animate = false;
	}

	public void SetProgressBarOpacity(float alpha)
	{
		m_alpha = alpha;
		ChangeAlpha component = m_progress.GetComponent<ChangeAlpha>();
		if (component != null)
		{
			component.m_alpha = alpha;
		}
	}

	public void SetProgressText(string _text)
	{
		m_progress_text.text = _text;
	}

	public void SetProgress(float progress)
	{
		m_targetProgress = progress;
	}

	public void ForceProgress(float progress)
	{
		m_progress.sliderValue = progress;
	}

	private void Update()
	{
		if (m_alpha >= 1f)
		{
			float value = m_progress.sliderValue;
			if (value < m_targetProgress)
			{
				// The slider rises by elapsed seconds, so going from 0 to 1 takes about one
				// second, and the last step can pass the target by up to one frame's time.
				value += Time.deltaTime;
				m_progress.sliderValue = value;
			}
			m_hint_time += Time.deltaTime;
			if (m_hint_time > HINT_DELAY)
			{
				SetHint();
				m_hint_time = 0f;
			}
		}
	}

	private System.Collections.IEnumerator LoadAnimation()
	{
		while (b_animate)
		{
			frame++;
			if (frame > 2)
			{
				frame = 0;
			}
			m_loading_text.text = m_text + new string('.', frame);
			yield return new WaitForSeconds(DELAY);
		}
	}

	private void SetHint()
	{
		if (m_hintLength == 0)
		{
			m_hintLength = Text.SizeByKey("LOADING_TIP_");
		}
		if (m_hintLength != 0)
		{
			// The integer upper bound is exclusive: with m_hintLength 5 this picks 1 to 4, which
			// gives keys such as LOADING_TIP_03.
			int tipNumber = Random.Range(1, m_hintLength);
			string text = Text.Get(string.Format("{0}{1:D2}", "LOADING_TIP_", tipNumber));
			if (!string.IsNullOrEmpty(text))
			{
				m_hint.text = text;
			}
		}
	}
}
