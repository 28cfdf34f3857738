/*
 * Runs a loading overlay with two alpha layers. FadeOutCoroutine turns the overlay cameras on,
 * picks a random hint and ramps the main layer to opaque, while FadeOutCoroutineDelay sets the
 * second layer after DELAY seconds. Once the overlay is opaque, Update moves the progress bar and
 * percentage label toward the value given to SetProgress. FadeInCoroutine ramps both layers back
 * to clear, turns the cameras off and resets the progress display. The shared bFading flag tells a
 * pending delay that a fade-in has begun.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour {
    [SerializeField]
    private ChangeAlpha m_alphaControl;
    [SerializeField]
    private ChangeAlpha m_alphaControlDelayed;
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private UISlider m_progress;
    [SerializeField]
    private UILabel m_progressText;
    [SerializeField]
    private UILabel m_hint;
    [SerializeField]
    private UISpriteAnimation m_animation;

    /// <summary>
    /// Alpha units per second: 3.3 takes a clear overlay to opaque in about 0.3 s, and 5.0 clears
    /// an opaque one in 0.2 s.
    /// </summary>
    private float m_fadeoutspeed = 3.3f;
    private float m_fadeinspeed = 5.0f;

    /// <summary>
    /// Seconds FadeOutCoroutineDelay waits before copying the main alpha onto the delayed layer.
    /// </summary>
    private readonly float DELAY = 0.75f;

    private UICamera m_uiCamera;
    private float m_alpha;
    private float m_alpha_delay;
    private float m_targetProgress;

    private int m_hintLength = 0;

    private void Awake()
    {
        // Starts hidden, with both cameras off and both alpha layers and the slider at 0. The
        // UICamera must be on m_camera or one of its children.
        m_uiCamera = m_camera.GetComponentInChildren<UICamera>();
        m_uiCamera.enabled = false;
        m_camera.enabled = false;
        m_progress.sliderValue = 0.0f;
        m_alpha = 0.0f;
        m_alphaControl.m_alpha = m_alpha;
        m_alpha_delay = 0.0f;
        m_alphaControlDelayed.m_alpha = m_alpha_delay;
    }

    private void Update()
    {
        // Progress only advances once the overlay is fully opaque, so a target set during the
        // fade-out is shown afterwards.
        if (m_alpha < 1.0f)
        {
            return;
        }
        var currentProgress = m_progress.sliderValue;
        if (currentProgress < m_targetProgress)
        {
            // The bar climbs 2 per second, a full bar in 0.5 s, and can pass the target by one
            // frame's step; the label is capped at 100%. From 0 toward a target of 0.5 it takes
            // about 0.25 s.
            currentProgress += Time.deltaTime * 2.0f;
            m_progress.sliderValue = currentProgress;
            m_progressText.text = string.Format("{0}%", (int)Mathf.Min(100.0f, currentProgress * 100.0f));
        }
    }

    /// <summary>
    /// Set by FadeInCoroutine so a pending FadeOutCoroutineDelay can tell that a fade-in began
    /// during its wait.
    /// </summary>
    bool bFading = false;

    public IEnumerator FadeInCoroutine()
    {
        bFading = true;
        while (m_alpha > 0.0f)
        {
            m_alpha -= m_fadeinspeed * Time.deltaTime;
            m_alphaControl.m_alpha = m_alpha;
            m_alpha_delay -= m_fadeinspeed * Time.deltaTime;
            m_alphaControlDelayed.m_alpha = m_alpha_delay;
            yield return null;
        }
        // Clamps after the loop, since the last step usually lands below 0. It then hides the
        // cameras and resets progress so the next fade-out starts from 0%.
        m_alpha = 0.0f;
        m_alphaControl.m_alpha = m_alpha;
        m_alpha_delay = 0.0f;
        m_alphaControlDelayed.m_alpha = m_alpha_delay;
        m_camera.enabled = false;
        m_uiCamera.enabled = false;
        m_progress.sliderValue = 0.0f;
        m_progressText.text = "0%";
    }

    public IEnumerator FadeOutCoroutineDelay()
    {
        bFading = false;
        float elapsed = 0;
        while (elapsed < DELAY)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }
        // If a fade-in started during the wait, the delayed layer stays clear. Otherwise it jumps
        // to the main alpha, which at the default speeds is already 1 after 0.75 s.
        if (bFading)
        {
            m_alpha_delay = 0.0f;
        }
        else
        {
            m_alpha_delay = m_alpha;
        }
        m_alphaControlDelayed.m_alpha = m_alpha_delay;
        bFading = true;
    }

    public IEnumerator FadeOutCoroutine()
    {
        m_camera.enabled = true;
        m_uiCamera.enabled = true;
        SetHint();
        // Runs alongside the loop below; the delayed layer is not ramped but set once when the
        // delay ends.
        this.StartTask(FadeOutCoroutineDelay());
        while (m_alphaControl.m_alpha < 1.0f)
        {
            m_alpha +=  m_fadeoutspeed * Time.deltaTime;
            m_alphaControl.m_alpha = m_alpha;
            yield return null;
        }
        // Clamps the overshoot of the last step; Update only works while m_alpha is at least 1.
        m_alpha = 1.0f;
        m_alphaControl.m_alpha = m_alpha;
    }

    /// <summary>
    /// Only sets the target; Update moves the bar toward it each frame.
    /// </summary>
    public void SetProgress(float progress)
    {
        m_targetProgress = progress;
    }

    /// <summary>
    /// Sets the bar directly and leaves the percentage label alone, since Update only rewrites the
    /// label while the bar is below the target.
    /// </summary>
    public void ForceProgress(float progress)
    {
        m_progress.sliderValue = progress;
    }

    private void SetHint()
    {
        if (m_hintLength == 0)
        {
            // Counted on first use and cached while the count is nonzero.
            m_hintLength = Text.SizeByKey("LOADING_TIP_");
        }
        int from =  1;
        int to = m_hintLength;
        
        // Unity's integer Random.Range excludes the upper bound, so index runs from 1 to
        // m_hintLength - 1. It is written with two digits, e.g. LOADING_TIP_03.
        int index = Random.Range(from, to);
        string text = Text.Get(string.Format("{0}{1:D2}", "LOADING_TIP_", index));
        // A missing text leaves the previous hint on screen.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        m_hint.text = text;
    }
}
