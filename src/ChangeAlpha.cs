/*
 * Forces one alpha value onto an NGUI widget, or onto all widgets under it, on Awake and again
 * every frame, while keeping each widget's RGB.
 */
using UnityEngine;

public class ChangeAlpha : MonoBehaviour
{
    /// <summary>
    /// Filled once by Init; widgets added later are missed until Init is called again.
    /// </summary>
    private UIWidget[] m_widgets;
    private UIWidget m_widget;
    public float m_alpha = 1.0f;
    public bool m_changeChildren = true;
    // Use this for initialization
    void Awake()
    {
        Init();
        Active();
    }

    public void Init()
    {
        m_widget = this.gameObject.GetComponent<UIWidget>();
        this.m_widgets = this.gameObject.GetComponentsInChildren<UIWidget>();
    }

    // Update is called once per frame
    void Update()
    {
        Active();

    }

    void Active()
    {
        // Awake runs even on a disabled component, so this check stops the initial write while it
        // is disabled.
        if (!this.enabled) return;
        // GetComponentsInChildren also returns this object's own widget, so the single-widget path
        // is used only when m_changeChildren is false.
        if (m_changeChildren && this.m_widgets != null)
        {
            foreach (UIWidget _widget in this.m_widgets)
            {
                _widget.color = new Color(_widget.color.r, _widget.color.g, _widget.color.b, m_alpha);
            }
        }
        else if (this.m_widget != null)
        {
            m_widget.color = new Color(m_widget.color.r, m_widget.color.g, m_widget.color.b, m_alpha);
        }
    }
}
