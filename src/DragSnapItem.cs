/*
 * Passes NGUI press and drag events on this object to the assigned DragSnapHandler. It drops them
 * while IsLocked is set, the component is disabled, the object is inactive or no handler is
 * assigned.
 */
using UnityEngine;

public class DragSnapItem : MonoBehaviour {

    [SerializeField] DragSnapHandler m_handler;
    private bool m_locked;
    public bool IsLocked
    {
        get
        { return m_locked; }

        set
        { m_locked = value; }
    }

    // Use this for initialization
	void Start () {
	
	}
	
    private void OnPress(bool pressed)
    {
        // If the lock is set between a press and its release, the release is dropped, so the
        // handler sees a press with no matching release.
        if (IsLocked)
            return;
        if (this.enabled && this.gameObject.activeInHierarchy && m_handler != null)
        {
            m_handler.Press(pressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (IsLocked)
            return;
        if (this.enabled && this.gameObject.activeInHierarchy && m_handler != null)
        {
            m_handler.Drag(delta);
        }
    }
}
