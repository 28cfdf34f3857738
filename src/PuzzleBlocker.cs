// The screen-wide blocker of the puzzle scene: while active it takes every tap off the board and HUD.
using UnityEngine;

/// <summary>
/// blocker is a full-screen collider object, darkOverlay an optional dim layer shown with it on
/// request (e.g. during a hero animation). Instance is the scene's blocker, or a new bare one.
/// </summary>
public class PuzzleBlocker : MonoBehaviour
{
	public GameObject blocker;
	public GameObject darkOverlay;

	private static PuzzleBlocker s_instance;

	public static PuzzleBlocker Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(PuzzleBlocker)) as PuzzleBlocker;
				if (s_instance == null)
				{
					s_instance = new GameObject("PuzzleBlocker").AddComponent<PuzzleBlocker>();
				}
			}
			return s_instance;
		}
	}

	public void SetBlockerActive(bool active, bool showDarkOverlay = false)
	{
		if (blocker != null)
		{
			blocker.SetActive(active);
		}
		if (darkOverlay != null)
		{
			darkOverlay.SetActive(active && showDarkOverlay);
		}
	}
}
