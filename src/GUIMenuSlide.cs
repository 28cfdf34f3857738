/*
 * Slides a UI object between its home position and an off position beyond one edge, using iTween
 * moves on local x and y. Home is the local position captured in Start. Sliding in jumps to the
 * off position, overshoots home by BOUNCE_AMOUNT, then settles back; sliding out moves straight to
 * the off position. Requests made before Start are ignored, and m_slideState records the last
 * requested slide. The GameObject extensions apply a slide to every GUIMenuSlide under an object
 * and read the state of the first one found.
 */
using UnityEngine;
using System.Collections;

public class GUIMenuSlide : MonoBehaviour
{
    #region CONSTANTS

    /// <summary>
    /// Length in seconds of the main move; a slide-in adds a 0.15 s settle step that starts 0.05 s
    /// after it.
    /// </summary>
    public const float SLIDE_DURATION = 0.25f;
    private const iTween.EaseType EASE_TYPE = iTween.EaseType.easeOutCirc;

    /// <summary>
    /// Local units by which a slide-in overshoots home along its direction of travel.
    /// </summary>
    private const float BOUNCE_AMOUNT = 10.0f;

    #endregion

    #region PUBLIC ENUMS

    public enum SlideType
    {
        NONE,
        SLIDE_IN,
        SLIDE_OUT
    }

    #endregion

    private enum Direction
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    #region INSPECTOR VARIABLES

    [SerializeField]
    [HideInInspector]
    private SlideType m_slideOnStart = SlideType.NONE;

    [HideInInspector]
    [SerializeField]
    private Vector3 m_offset;

    [HideInInspector]
    [SerializeField]
    private Direction m_directionFrom;

    [HideInInspector]
    [SerializeField]
    private float m_delay;

    #endregion

    #region MEMBER VARIABLES

    // the game objects original local position
    private Vector3 m_localPos;

    // false if start hasn't been called, basically
    private bool m_initDone = false;

    /// <summary>
    /// Set as soon as a slide is requested, not when its tweens finish.
    /// </summary>
    public SlideType m_slideState = SlideType.NONE;

    [HideInInspector]
    [SerializeField]
    private bool m_useWidgetBound = true;

    /// <summary>
    /// Template for linear, local-space moves. DoSlide clones it per call, since adding the x, y
    /// and delay keys twice to one Hashtable would throw.
    /// </summary>
    private Hashtable m_hash = iTween.Hash("time", SLIDE_DURATION, "easetype", iTween.EaseType.linear, "islocal", true);

    #endregion

    #region MONOBEHAVIOUR

    // Use this for initialization
    void Start()
    {
        m_localPos = this.transform.localPosition;
        m_initDone = true;

        DoSlide(m_slideOnStart, m_delay);
    }

    #endregion


    #region PROTECTED METHODS

    private void DoSlide(SlideType slideType, float delay = 0.0f)
    {
        // Until Start has stored home, requests are dropped. An object activated in the same frame
        // as the call ignores it and only runs m_slideOnStart.
        if (m_initDone == false)
        {
            return;
        }
        if (slideType == SlideType.NONE)
        {
            return;
        }

        UIAnchor uia = GetComponent<UIAnchor>();

        if (uia)
        {
            // Any UIAnchor is turned off before the move and is not turned back on here.
            uia.enabled = false;
        }

        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(this.transform);

        float startX = 0, startY = 0, endX = 0, endY = 0;

        switch (m_directionFrom)
        {
            case Direction.TOP:
                {
                    startX = m_localPos.x;
                    // With m_useWidgetBound the off position is home moved by the widget's full
                    // height or width. Otherwise it is the m_offset component, used as an absolute
                    // coordinate and negated for BOTTOM and LEFT. Example for TOP: home y 100 and
                    // height 50 give a start of 200 and an overshoot end of 90.
                    startY = m_useWidgetBound ? m_localPos.y + b.extents.y * 2 : m_offset.y;
                    endX = m_localPos.x;
                    endY = m_localPos.y - BOUNCE_AMOUNT;
                }
                break;

            case Direction.BOTTOM:
                {
                    startX = m_localPos.x;
                    startY = m_useWidgetBound ? m_localPos.y - b.extents.y * 2 : -m_offset.y;
                    endX = m_localPos.x;
                    endY = m_localPos.y + BOUNCE_AMOUNT;
                }
                break;

            case Direction.LEFT:
                {
                    startX = m_useWidgetBound ? m_localPos.x - b.extents.x * 2 : -m_offset.x;
                    startY = m_localPos.y;
                    endX = m_localPos.x + BOUNCE_AMOUNT;
                    endY = m_localPos.y;
                }
                break;

            case Direction.RIGHT:
                {
                    startX = m_useWidgetBound ? m_localPos.x + b.extents.x * 2 : m_offset.x;
                    startY = m_localPos.y;
                    endX = m_localPos.x - BOUNCE_AMOUNT;
                    endY = m_localPos.y;
                }
                break;

            default:
                {
                    D.Log("GUISlideIn::DoSlideIn(), invalid slide in direction", false);
                }
                break;
        }



        // Slide-in jumps to the off position, tweens to the overshoot point over SLIDE_DURATION
        // after the delay, then a second tween settles on home. With a delay of 0.5 the settle
        // runs from 0.8 s to 0.95 s.
        if (slideType == SlideType.SLIDE_IN)
        {
            this.transform.localPosition = new Vector3(startX, startY, m_localPos.z);
            Hashtable hash = (Hashtable)m_hash.Clone();
            hash.Add("x", endX);
            hash.Add("y", endY);
            hash.Add("delay", delay);
            iTween.MoveTo(this.gameObject, hash);
            Hashtable hash2 = iTween.Hash("time", 0.15f, "easetype", iTween.EaseType.linear, "islocal", true);
            hash2.Add("x", m_localPos.x);
            hash2.Add("y", m_localPos.y);
            hash2.Add("delay", delay + SLIDE_DURATION + 0.05f);
            iTween.MoveTo(this.gameObject, hash2);
        }
        else if (slideType == SlideType.SLIDE_OUT)
        {
            // Slide-out starts from wherever the object is and ends at the off position, with no
            // bounce.
            Hashtable hash = (Hashtable)m_hash.Clone();
            hash.Add("x", startX);
            hash.Add("y", startY);
            hash.Add("delay", delay);
            iTween.MoveTo(this.gameObject, hash);
        }

        m_slideState = slideType;


    }

    public void DoSlideIn(float delay = 0.0f)
    {
        this.DoSlide(SlideType.SLIDE_IN, delay);
    }

    public void DoSlideOut(float delay = 0.0f)
    {
        this.DoSlide(SlideType.SLIDE_OUT, delay);
    }

    private bool CheckCenterInScreen(Vector3 point)
    {
        return false;
    }

    #endregion

    #region PUBLIC METHODS

    public bool IsHiding()
    {
        // True whenever the object is away from home, including mid-tween and during the
        // overshoot. Unity's Vector3 == compares approximately.
        return this.transform.localPosition != m_localPos;
    }

    #endregion
}

public static class GUIMenuSlideExtension
{
    public static void DoSlideIn(this GameObject go, float delay = 0.0f)
    {
        // Activating first lets GetComponentsInChildren, which skips inactive objects by default,
        // find the slides.
        if (go.activeSelf == false)
        {
            go.SetActive(true);
        }

        GUIMenuSlide[] guiSlides = go.GetComponentsInChildren<GUIMenuSlide>();

        if (guiSlides == null || guiSlides.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < guiSlides.Length; i++)
        {
            guiSlides[i].DoSlideIn(delay);
        }
    }

    public static void DoSlideOut(this GameObject go, float delay = 0.0f)
    {
        // The object is not activated here, so slides on inactive objects are skipped.
        GUIMenuSlide[] guiSlides = go.GetComponentsInChildren<GUIMenuSlide>();


        if (guiSlides == null || guiSlides.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < guiSlides.Length; i++)
        {
            guiSlides[i].DoSlideOut(delay);
        }
    }

    public static bool IsSlideIn(this GameObject go)
    {
        // Only the first GUIMenuSlide found decides the result; it is false when there is none.
        GUIMenuSlide slide = go.GetComponentInChildren<GUIMenuSlide>();
        if (slide == null)
        {
            return false;
        }
        else
        {
            return slide.m_slideState == GUIMenuSlide.SlideType.SLIDE_IN;
        }
    }

    public static bool IsSlideOut(this GameObject go)
    {
        GUIMenuSlide slide = go.GetComponentInChildren<GUIMenuSlide>();
        if (slide == null)
        {
            return false;
        }
        else
        {
            return slide.m_slideState == GUIMenuSlide.SlideType.SLIDE_OUT;
        }
    }
}
