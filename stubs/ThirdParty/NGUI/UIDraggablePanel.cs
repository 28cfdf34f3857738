// Stands in for NGUI's UIDraggablePanel (2.x): a clipped panel whose content is dragged by the amounts the
// touches report (scaled per axis by scale) and kept within the clip area when restrictWithinPanel is set.
// Moving the content moves this transform and shifts the panel's clip range back, so the view stays in place.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public OnDragFinished onDragFinished;

	UIPanel mPanel;

	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	/// <summary>The content's widgets, in this transform's space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel == null) return;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}

	/// <summary>A press stops a running spring; the release springs the content back within the panel
	/// (or puts it there at once without MomentumAndSpring) and calls onDragFinished.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (pressed)
		{
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		if (restrictWithinPanel) RestrictWithinBounds(dragEffect != DragEffect.MomentumAndSpring);
		if (onDragFinished != null) onDragFinished();
	}

	/// <summary>Moves the content by the drag delta; past the panel's edge only half as far.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		if (restrictWithinPanel && ConstrainOffset().magnitude > 0.001f) offset *= 0.5f;
		MoveRelative(offset);
	}

	Vector3 ConstrainOffset()
	{
		if (panel == null) return Vector3.zero;
		Bounds b = bounds;
		Vector3 c = panel.CalculateConstrainOffset(b.min, b.max);
		if (scale.x == 0f) c.x = 0f;
		if (scale.y == 0f) c.y = 0f;
		return c;
	}

	/// <summary>Brings content that has left the clip area back; false when it was inside.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 c = ConstrainOffset();
		if (c.magnitude <= 0.001f) return false;
		if (instant) MoveRelative(c);
		else SpringPanel.Begin(gameObject, transform.localPosition + c, 13f);
		return true;
	}

	/// <summary>Scrolls so the clip area shows the content at x (0 left, 1 right) and y (0 top, 1 bottom).</summary>
	public void SetDragAmount(float x, float y)
	{
		if (panel == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		MoveRelative(new Vector3(scale.x != 0f ? cr.x - ox : 0f, scale.y != 0f ? cr.y - oy : 0f, 0f));
	}

	/// <summary>Stops any spring and scrolls back to relativePositionOnReset (the top left by default).</summary>
	public void ResetPosition()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y);
	}
}
