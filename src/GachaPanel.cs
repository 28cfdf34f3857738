/*
 * Handles one of the swipeable gacha banners in a horizontal draggable strip. Start puts the
 * premium banner at x = 0 and the social one a panel width to the right. While a finger drags,
 * OnDrag adds up the horizontal distance, passes the motion to the draggable panel, and moves the
 * neighbour banner to whichever side is coming into view. On release, OnPress caps the distance at
 * the threshold and asks FindNextX for a snapped x that is a multiple of the panel width. It then
 * springs the draggable panel to that x. Clicking the banner button raises the static
 * OnGachaPanelButtonClicked with the banner's type.
 */
using UnityEngine;
using UnityExtensions;

public class GachaPanel : UIDragPanelContents
{
	/// <summary>
	/// The spacing between banners and the unit that FindNextX snaps to. It must be positive.
	/// </summary>
	public int m_panelWidth = 430;

	/// <summary>
	/// Horizontal drag distance a release must reach to count as a swipe to the next banner.
	/// </summary>
	public int m_dragTreshold = 150;

	public GachaType m_panelType;

	public GameObject m_sceneObject;

	public UILabel m_titleLabel;

	public GameObject m_neighbour;

	public GameObject m_button;

	public UILabel m_descriptionLabel;

	/// <summary>
	/// Sum of drag deltas for the current press. It is reset to 0 after each release.
	/// </summary>
	private float m_diffX;

	private bool m_isPressed;

	private SwipeDirection m_swipeDirection;

	/// <summary>
	/// Static and shared by all banners. Subscribers receive the banner's GachaType as the single
	/// argument.
	/// </summary>
	public static GalnovoAction OnGachaPanelButtonClicked;

	public void RefreshPanel()
	{
	}

	private void Start()
	{
		UIEventListener.Get(this.m_button.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnButtonClick);
		if (this.m_panelType == GachaType.GachaTypePremium)
		{
			this.m_titleLabel.text = "Rare Gacha";
			base.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		else
		{
			if (this.m_panelType == GachaType.GachaTypeSocial)
			{
				this.m_titleLabel.text = "Social Gacha";
				// The social banner starts one panel width (430 by default) to the right of the
				// premium banner, both at z = -1.
				base.transform.localPosition = new Vector3((float)this.m_panelWidth, 0f, -1f);
			}
		}
	}

	private void OnPress(bool pressed)
	{
		this.m_isPressed = pressed;
		// Nothing happens without an enabled, active object and a draggable panel. m_isPressed is
		// still updated in that case.
		if (base.enabled && NGUITools.GetActive(base.gameObject) && this.draggablePanel != null)
		{
			if (pressed)
			{
				this.draggablePanel.Press(pressed);
			}
			else
			{
				int new_x = 0;
				// Distances beyond the threshold are capped to exactly ±m_dragTreshold, so the >=
				// and <= tests below treat any long drag as one swipe.
				if (this.m_diffX > 0f)
				{
					this.m_swipeDirection = SwipeDirection.SwipeDirectionRight;
					if (this.m_diffX > (float)this.m_dragTreshold)
					{
						this.m_diffX = (float)this.m_dragTreshold;
					}
				}
				else
				{
					if (this.m_diffX < 0f)
					{
						this.m_swipeDirection = SwipeDirection.SwipeDirectionLeft;
						if (this.m_diffX < -(float)this.m_dragTreshold)
						{
							this.m_diffX = -(float)this.m_dragTreshold;
						}
					}
					else
					{
						this.m_swipeDirection = SwipeDirection.SwipeDirectionNone;
					}
				}
				// A drag of 150 or more to the right, at the default threshold, snaps with a right
				// swipe. A shorter drag snaps with no direction, rounding to the nearest slot.
				if (this.m_diffX >= (float)this.m_dragTreshold)
				{
					new_x = this.FindNextX((int)this.draggablePanel.transform.localPosition.x, SwipeDirection.SwipeDirectionRight);
				}
				else
				{
					if (this.m_diffX <= -(float)this.m_dragTreshold)
					{
						new_x = this.FindNextX((int)this.draggablePanel.transform.localPosition.x, SwipeDirection.SwipeDirectionLeft);
					}
					else
					{
						new_x = this.FindNextX((int)this.draggablePanel.transform.localPosition.x, SwipeDirection.SwipeDirectionNone);
					}
				}
				// The spring moves the whole draggable panel to the snapped x with strength 8. The
				// y is reset to 0 and z to -1.
				SpringPosition spring_position = SpringPosition.Begin(this.draggablePanel.gameObject, new Vector3((float)new_x, 0f, -1f), 8f);
				spring_position.onFinished = new SpringPosition.OnFinished(this.OnFinished);
				// Clearing the distance here makes the next press start measuring from zero.
				this.m_diffX = 0f;
			}
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (base.enabled && NGUITools.GetActive(base.gameObject) && this.draggablePanel != null)
		{
			// The distance keeps adding up even past ±m_panelWidth. Only the forwarding to the
			// panel and the neighbour moves stop outside that range.
			this.m_diffX += delta.x;
			if (this.m_diffX <= (float)this.m_panelWidth && this.m_diffX >= (float)(-(float)this.m_panelWidth))
			{
				this.draggablePanel.Drag(delta);
				Debug.Log(string.Format("DIFF X: {0}", this.m_diffX));
				// Dragging left brings the neighbour in from the right, one panel width away.
				// Dragging right moves it to the left, so two banners can alternate either way.
				if (this.m_diffX < 0f)
				{
					if (this.m_neighbour.transform.localPosition.x < base.gameObject.transform.localPosition.x)
					{
						this.m_neighbour.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x + (float)this.m_panelWidth, 0f, -1f);
					}
				}
				else
				{
					if (this.m_diffX > 0f && this.m_neighbour.transform.localPosition.x > base.gameObject.transform.localPosition.x)
					{
						this.m_neighbour.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x - (float)this.m_panelWidth, 0f, -1f);
					}
				}
			}
		}
	}

	private void OnFinished(SpringPosition spring)
	{
	}

	/// <summary>
	/// Rounds currentX to a multiple of m_panelWidth, with remainders above m_dragTreshold rounding
	/// away from zero, and any remainder doing so for a swipe against the sign of currentX. A swipe
	/// against the sign of currentX then steps one slot back toward zero.
	/// With width 430 and threshold 150, -600 rounds to -860, and a right swipe gives -430.
	/// Positions within m_dragTreshold of zero return 0 whatever the direction. m_panelWidth must
	/// be positive, or the loop never ends.
	/// </summary>
	private int FindNextX(int currentX, SwipeDirection swipeDirection)
	{
		// Counts how many whole panel widths fit in the absolute position. What remains is the
		// offset within the current slot.
		int current_x = Mathf.Abs(currentX);
		int panel_count = 0;
		int factor = 0;
		while (true)
		{
			if (current_x < this.m_panelWidth)
			{
				break;
			}
			current_x -= this.m_panelWidth;
			panel_count++;
		}
		// Marking a swipe toward zero lets even a small remainder round outward, and the step
		// below then moves one slot back. A right swipe from -500 therefore lands on -430 rather
		// than on 0.
		bool toward_zero = (swipeDirection == SwipeDirection.SwipeDirectionRight && currentX < 0) || (swipeDirection == SwipeDirection.SwipeDirectionLeft && currentX > 0);
		if (current_x > this.m_dragTreshold || (toward_zero && current_x > 0))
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
		return this.m_panelWidth * factor;
	}

	private void OnButtonClick(GameObject param)
	{
		DelegateExtensions.InvokeEvent(GachaPanel.OnGachaPanelButtonClicked, new object[]
		{
			this.m_panelType
		});
	}
}
