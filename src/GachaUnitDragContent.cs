/*
 * Makes an item in the gacha unit carousel forward drags to its parent draggable panel and snap
 * that panel to whole unit positions on release. Start reads the unit size from the panel's
 * GachaUnitDynamicListHandler and sets the snap threshold to half of it. Pressing stops the
 * handler's auto-scroll, and releasing restarts it. A release after a drag computes a target x,
 * stores it with CalculateConstrain, then calls RestrictWithinBounds to spring the panel there.
 */
using UnityEngine;

public class GachaUnitDragContent : DragContent
{
	[SerializeField]
	private GachaUnitScrollListItem m_item;

	/// <summary>
	/// Horizontal drag since the last release. It is reset only when a dragged release snaps the
	/// panel.
	/// </summary>
	private float m_diffX;

	private SwipeDirection m_swipeDirection;

	private float m_dragTreshold;

	private int m_unitSize;

	private void Start()
	{
		if (this.m_label != null)
		{
			this.m_label.gameObject.SetActive(false);
		}
		if (this.m_draggablePanel == null)
		{
			this.m_draggablePanel = NGUITools.FindInParents<DraggablePanel>(base.gameObject);
			D.Log("m_draggablePanel: " + this.m_draggablePanel, false);
		}
		// FindNextX needs m_unitSize above zero, with or without a texture.
		this.m_unitSize = this.m_draggablePanel.GetComponent<GachaUnitDynamicListHandler>().m_unitSize;
		if (this.m_texture != null)
		{
			this.m_texture.transform.localScale = new Vector3((float)this.m_unitSize, (float)this.m_unitSize, 1f);
		}
		// Half a unit, so FindNextX rounds to the nearest unit. With size 220, any remainder over
		// 110 rounds away from zero.
		this.m_dragTreshold = (float)this.m_draggablePanel.GetComponent<GachaUnitDynamicListHandler>().m_unitSize * 0.5f;
	}

	/// <summary>
	/// Pressing and releasing are paired with stopping and restarting auto-scroll, so the carousel
	/// does not advance while being held.
	/// </summary>
	public override void OnPress(bool pressed)
	{
		if (pressed)
		{
			this.m_draggablePanel.Press(pressed);
			this.m_draggablePanel.GetComponent<GachaUnitDynamicListHandler>().StopAutoScrollUnits();
		}
		else
		{
			this.m_draggablePanel.GetComponent<GachaUnitDynamicListHandler>().StartAutoScrollUnits();
			// Only a release with no drag is forwarded to the panel's Press. A dragged release is
			// handled by the snap below instead.
			if (this.m_diffX == 0f)
			{
				this.m_swipeDirection = SwipeDirection.SwipeDirectionNone;
				this.m_draggablePanel.Press(pressed);
			}
			else
			{
				if (this.m_diffX > 0f)
				{
					this.m_swipeDirection = SwipeDirection.SwipeDirectionRight;
				}
				else
				{
					if (this.m_diffX < 0f)
					{
						this.m_swipeDirection = SwipeDirection.SwipeDirectionLeft;
					}
				}
				// CalculateConstrain must run before RestrictWithinBounds, because the latter
				// springs to the constraint stored by the former.
				int new_x = this.FindNextX((int)this.m_draggablePanel.transform.localPosition.x, this.m_swipeDirection);
				this.m_draggablePanel.GetComponent<GachaUnitScrollDraggableMenu>().CalculateConstrain(new_x);
				this.m_draggablePanel.GetComponent<GachaUnitScrollDraggableMenu>().RestrictWithinBounds(false);
				this.m_diffX = 0f;
			}
		}
	}

	public void OnClick()
	{
	}

	public override void OnDrag(Vector2 delta)
	{
		this.m_diffX += delta.x;
		this.m_draggablePanel.Drag(delta);
	}

	/// <summary>
	/// Like GachaPanel.FindNextX, but without the extra outward step for a swipe toward zero. With
	/// size 220, -300 gives -220, or 0 on a right swipe. Position 0 always returns 0.
	/// </summary>
	private int FindNextX(int currentX, SwipeDirection swipeDirection)
	{
		int remainder = Mathf.Abs(currentX);
		int panel_count = 0;
		int factor = 0;
		while (true)
		{
			if (remainder < this.m_unitSize)
			{
				break;
			}
			remainder -= this.m_unitSize;
			panel_count++;
		}
		if (remainder > this.m_dragTreshold)
		{
			panel_count++;
		}
		if (panel_count >= 1)
		{
			if (currentX < 0)
			{
				factor = -panel_count;
			}
			else
			{
				factor = panel_count;
			}
			if (swipeDirection == SwipeDirection.SwipeDirectionLeft)
			{
				if (currentX > 0)
				{
					factor--;
				}
			}
			else
			{
				if (swipeDirection == SwipeDirection.SwipeDirectionRight)
				{
					if (currentX < 0)
					{
						factor++;
					}
				}
			}
		}
		else
		{
			return 0;
		}
		return this.m_unitSize * factor;
	}
}
