using UnityEngine;

using UnityExtensions;

/// <summary>
/// For unit squad display, it sits on top of each unit to pass information on DRAG and ON PRESS event.
/// </summary>
public class UnitSquadFrameDrag : MonoBehaviour
{
	bool	wasDragging;

	/// <summary>
	/// Static, so all frames share one pair of events.
	/// </summary>
	public static GalnovoAction	OnDragPressed;
	public static GalnovoAction	OnDragEnded;

	/// <summary>
	/// OnDragEnded fires only on a release that follows a drag, so plain taps never raise it.
	/// </summary>
	void OnPress (bool pressed)
	{
		if (pressed == false)
		{
			if(wasDragging)
			{
				wasDragging = false;
				
				OnDragEnded.InvokeEvent();
			}
		}
	}

	void OnDrag (Vector2 delta)
	{
		wasDragging = true;
		OnDragPressed.InvokeEvent(delta);
	}
}
