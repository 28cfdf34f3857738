// One slot of a squad card on the squad page: shows the unit in the slot or an empty avatar. A tap
// raises OnUnitSelected and a long press OnUnitHold, both with the slot number as a string; drags are
// passed on to the DragSnapHandler above it, which pages between the squads.
using System.Collections;
using UnityEngine;
using UnityExtensions;

public class ThumbNode : MonoBehaviour
{
	[SerializeField] private UITexture m_texture;
	[SerializeField] private UITexture m_frame;
	[SerializeField] private UILabel m_level;
	[SerializeField] private BoxCollider m_box;
	[SerializeField] private float m_holdTime = 0.5f;
	[SerializeField] private float m_dragThreshold = 20f;

	public static GalnovoAction OnUnitSelected;
	public static GalnovoAction OnUnitHold;

	private int m_slot;
	private bool m_pressed;
	private bool m_held;
	private bool m_dragged;
	private float m_dragAmount;
	private DragSnapHandler m_dragHandler;

	/// <summary>
	/// Shows unit (null for an empty slot) as slot number slot; an untappable node takes no touches.
	/// </summary>
	public void SetData(int slot, Unit unit, bool tappable)
	{
		m_slot = slot;
		if (m_texture != null)
		{
			m_texture.SetTexture(unit != null ? GameUtility.GetIconThumbnailTextureForUnit(unit) : Resources.Load<Texture>("Textures/UnitThumbNails/avatar_empty"));
		}
		if (m_frame != null)
		{
			m_frame.enabled = unit != null;
			if (unit != null)
			{
				m_frame.SetTexture(unit.GetSmallFrameTexture());
			}
		}
		if (m_level != null)
		{
			m_level.text = (unit != null) ? "Lv." + unit.GetCurrentLevel() : string.Empty;
		}
		if (m_box == null)
		{
			m_box = GetComponent<BoxCollider>();
		}
		if (m_box != null)
		{
			m_box.enabled = tappable;
		}
	}

	private void OnPress(bool pressed)
	{
		if (m_dragHandler == null)
		{
			m_dragHandler = NGUITools.FindInParents<DragSnapHandler>(gameObject);
		}
		if (m_dragHandler != null)
		{
			m_dragHandler.Press(pressed);
		}
		m_pressed = pressed;
		if (pressed)
		{
			m_held = false;
			m_dragged = false;
			m_dragAmount = 0f;
			StopCoroutine("HoldTimer");
			StartCoroutine("HoldTimer");
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (m_dragHandler != null)
		{
			m_dragHandler.Drag(delta);
		}
		m_dragAmount += Mathf.Abs(delta.x) + Mathf.Abs(delta.y);
		m_dragged = m_dragAmount >= m_dragThreshold;
	}

	private void OnClick()
	{
		if (!m_held && !m_dragged)
		{
			OnUnitSelected.InvokeEvent(m_slot.ToString());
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
				OnUnitHold.InvokeEvent(m_slot.ToString());
				yield break;
			}
			yield return null;
		}
	}
}
