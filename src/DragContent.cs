// A touchable list entry that carries one data object (a unit, a meta unit...): a tap raises
// OnUnitSelected and a long press OnUnitHold, both with (this content, its data), for the screen's
// control layer; presses and drags on it are passed on to the list's DraggablePanel so the list scrolls.
using System.Collections;
using UnityEngine;

public class DragContent : MonoBehaviour
{
	/// <summary>
	/// Pick-number label, shown by the control layers on selected entries.
	/// </summary>
	public UILabel m_label;
	[SerializeField] protected UITexture m_texture;
	[SerializeField] protected float m_holdTime = 0.5f;
	/// <summary>
	/// Movement (sum of both axes) after which a press counts as a drag, not a tap or a hold.
	/// </summary>
	[SerializeField] protected float m_dragThreshold = 20f;

	protected DraggablePanel m_draggablePanel;
	protected object m_objectData;

	public static GalnovoAction OnUnitSelected;
	public static GalnovoAction OnUnitHold;

	private bool m_pressed;
	private bool m_held;
	private bool m_dragged;
	private Vector2 m_dragAmount;

	public UITexture Image
	{
		get { return m_texture; }
	}

	public virtual void OnPress(bool pressed)
	{
		if (m_draggablePanel != null)
		{
			m_draggablePanel.Press(pressed);
		}
		m_pressed = pressed;
		if (pressed)
		{
			m_held = false;
			m_dragged = false;
			m_dragAmount = Vector2.zero;
			StopCoroutine("HoldTimer");
			StartCoroutine("HoldTimer");
		}
	}

	public virtual void OnDrag(Vector2 delta)
	{
		if (m_draggablePanel != null)
		{
			m_draggablePanel.Drag(delta);
		}
		m_dragAmount.x += Mathf.Abs(delta.x);
		m_dragAmount.y += Mathf.Abs(delta.y);
		if (m_dragAmount.x + m_dragAmount.y >= m_dragThreshold)
		{
			m_dragged = true;
		}
	}

	/// <summary>
	/// A click after a hold or a drag selects nothing.
	/// </summary>
	private void OnClick()
	{
		if (!m_held && !m_dragged)
		{
			OnUnitSelected.InvokeEvent(this, m_objectData);
		}
	}

	private IEnumerator HoldTimer()
	{
		float startTime = Time.time;
		while (m_pressed && !m_dragged)
		{
			if (Time.time - startTime >= m_holdTime)
			{
				m_held = true;
				OnUnitHold.InvokeEvent(this, m_objectData);
				yield break;
			}
			yield return null;
		}
	}
}
