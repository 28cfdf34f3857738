// Turns a drag of the pointer over the board into a one-cell step (the swipe that swaps two gems).
using UnityEngine;

/// <summary>
/// A press (Fire1) records swipeStart. While the pointer has not moved kMinDistance pixels the result
/// is (0, 0); the first frame it has, the result is the step along the longer axis, e.g. (1, 0) for a
/// drag to the right or (0, 1) upward (board rows count upward), and the swipe ends.
/// </summary>
public class Swipe
{
	public const float kMinDistance = 30f;

	public Vector2 swipeStart;
	private bool m_tracking;

	public Vector2 GetMouseSwipeDirection()
	{
		if (Input.GetButtonDown("Fire1"))
		{
			swipeStart = Input.mousePosition;
			m_tracking = true;
			return Vector2.zero;
		}
		if (!m_tracking)
		{
			return Vector2.zero;
		}
		Vector2 delta = (Vector2)Input.mousePosition - swipeStart;
		if (Mathf.Abs(delta.x) < kMinDistance && Mathf.Abs(delta.y) < kMinDistance)
		{
			return Vector2.zero;
		}
		m_tracking = false;
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
		{
			return new Vector2(delta.x > 0 ? 1f : -1f, 0f);
		}
		return new Vector2(0f, delta.y > 0 ? 1f : -1f);
	}
}
