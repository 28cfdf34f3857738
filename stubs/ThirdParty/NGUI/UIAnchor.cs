// Stands in for NGUI's UIAnchor (2.x): keeps its object at a side or corner of the UI camera's view, moved by
// relativeOffset (in fractions of the view).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;

	void Update()
	{
		Camera cam = (uiCamera != null) ? uiCamera : UICamera.currentCamera;
		if (cam == null) return;
		Vector3 v = cam.WorldToViewportPoint(transform.position);
		switch (side)
		{
			case Side.BottomLeft: case Side.Left: case Side.TopLeft: v.x = 0f; break;
			case Side.BottomRight: case Side.Right: case Side.TopRight: v.x = 1f; break;
			default: v.x = 0.5f; break;
		}
		switch (side)
		{
			case Side.BottomLeft: case Side.Bottom: case Side.BottomRight: v.y = 0f; break;
			case Side.TopLeft: case Side.Top: case Side.TopRight: v.y = 1f; break;
			default: v.y = 0.5f; break;
		}
		v.x += relativeOffset.x;
		v.y += relativeOffset.y;
		transform.position = cam.ViewportToWorldPoint(v);
	}
}
