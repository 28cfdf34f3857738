// The game's draggable list panel (its own take on NGUI's UIDraggablePanel): drags move the content and
// shift the clip range back, a list item may stop a drag (m_ShouldMove), the content glides on after the
// release and is kept within bounds, which a list handler may supply for content that is not all built.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class DraggablePanel : IgnoreTimeScale
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring
	}

	public delegate void OnDragStarted();
	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	/// <summary>
	/// Drag deltas are multiplied by this per axis, so a zero locks that axis.
	/// </summary>
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;

	/// <summary>
	/// Raised by the first drag after a press, before the content moves.
	/// </summary>
	public OnDragStarted onDragStarted;
	/// <summary>
	/// Raised on release.
	/// </summary>
	public OnDragFinished onDragFinished;

	/// <summary>
	/// Set back to true on each press; a drag-started listener clears it to keep the content still.
	/// </summary>
	public bool m_ShouldMove = true;

	protected UIPanel m_Panel;
	/// <summary>
	/// The distance the content still glides after the release.
	/// </summary>
	protected Vector3 m_Momentum = Vector3.zero;
	/// <summary>
	/// Scroll-wheel amount not yet turned into momentum.
	/// </summary>
	protected float m_Scroll = 0f;

	private bool m_pressed;
	private bool m_dragStarted;
	private bool m_hasBounds;
	private Bounds m_bounds;

	/// <summary>
	/// The content's extent in this transform's space: the value last set, or else the bounds of the
	/// widgets below this object.
	/// </summary>
	public Bounds bounds
	{
		get { return m_hasBounds ? m_bounds : NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
		set { m_bounds = value; m_hasBounds = true; }
	}

	private void Awake()
	{
		m_Panel = GetComponent<UIPanel>();
	}

	protected virtual void OnDisable()
	{
		m_pressed = false;
		m_Momentum = Vector3.zero;
	}

	private UIPanel Panel
	{
		get
		{
			if (m_Panel == null) m_Panel = GetComponent<UIPanel>();
			return m_Panel;
		}
	}

	/// <summary>
	/// Moves the content by relative and the clip range the other way, so the view stays put.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (Panel == null) return;
		Vector4 clip = Panel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		Panel.clipRange = clip;
	}

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		m_pressed = pressed;
		if (pressed)
		{
			SpringPanel spring = GetComponent<SpringPanel>();
			if (spring != null) spring.enabled = false;
			m_Momentum = Vector3.zero;
			m_Scroll = 0f;
			m_ShouldMove = true;
			m_dragStarted = false;
			return;
		}
		if (restrictWithinPanel && m_Momentum.magnitude <= 0.01f) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (onDragFinished != null) onDragFinished();
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (!m_dragStarted)
		{
			m_dragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		if (!m_ShouldMove) return;

		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		if (dragEffect != DragEffect.None)
		{
			m_Momentum = Vector3.Lerp(m_Momentum, m_Momentum + offset * (0.01f * momentumAmount), 0.67f);
		}
		// Past the edge the content follows the finger only half as far.
		if (restrictWithinPanel && ConstrainOffset().magnitude > 0.001f)
		{
			offset *= 0.5f;
			m_Momentum *= 0.5f;
		}
		MoveRelative(offset);
		if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}

	private Vector3 ConstrainOffset()
	{
		if (Panel == null) return Vector3.zero;
		Bounds b = bounds;
		Vector3 offset = Panel.CalculateConstrainOffset(b.min, b.max);
		if (scale.x == 0f) offset.x = 0f;
		if (scale.y == 0f) offset.y = 0f;
		return offset;
	}

	/// <summary>
	/// Brings content that has left the clip area back, springing unless instant or without
	/// MomentumAndSpring. False when the content was already inside.
	/// </summary>
	public virtual bool RestrictWithinBounds(bool instant)
	{
		Vector3 constraint = ConstrainOffset();
		if (constraint.magnitude <= 0.001f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring)
		{
			SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		}
		else
		{
			MoveRelative(constraint);
			m_Momentum = Vector3.zero;
			m_Scroll = 0f;
		}
		return true;
	}

	/// <summary>
	/// After the release the remaining momentum is spent with exponential decay; when it runs out
	/// the content is brought back within bounds.
	/// </summary>
	private void LateUpdate()
	{
		float delta = UpdateRealTimeDelta();
		if (m_pressed || dragEffect == DragEffect.None) return;
		if (m_Scroll != 0f)
		{
			m_Momentum -= scale * (m_Scroll * 0.05f);
			m_Scroll = 0f;
		}
		if (m_Momentum.magnitude <= 0.01f) return;

		float keep = Mathf.Exp(-9f * delta);
		MoveRelative(m_Momentum * (1f - keep));
		m_Momentum *= keep;
		if (m_Momentum.magnitude <= 0.01f || (restrictWithinPanel && ConstrainOffset().magnitude > 0.001f))
		{
			m_Momentum = Vector3.zero;
			if (restrictWithinPanel) RestrictWithinBounds(false);
		}
	}
}
