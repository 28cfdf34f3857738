// Stands in for NGUI's UICamera (2.x): the touch state of the UI. No device input reaches it here: whoever drives
// the screens fills currentTouch and lastHit and sends the messages (OnPress, OnDrag, OnClick...) to the objects.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	/// <summary>Layers whose objects receive the UI events.</summary>
	public LayerMask eventReceiverMask = -1;

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static RaycastHit lastHit;

	/// <summary>The camera this UI camera sits on becomes the current one until another takes over.</summary>
	void Awake()
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null) currentCamera = cam;
	}
}
