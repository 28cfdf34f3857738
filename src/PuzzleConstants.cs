// The tuning values of the puzzle battle, set on the scene's PuzzleConstants object.
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Instance is the scene's object, or a new one with the defaults below. UseFakeData is set when the
/// scene runs without a player (started on its own): then no battle data is read.
/// </summary>
public class PuzzleConstants : MonoBehaviour
{
	public bool ShowDebug = false;
	public bool UseFakeData = false;
	/// <summary>Seconds a swap takes.</summary>
	public float SwapSpeed = 0.2f;
	public EaseType _gemDropEasing = EaseType.EaseOutQuart;
	/// <summary>World units per second of a falling gem.</summary>
	public float _gemDropSpeed = 10f;
	/// <summary>The 3D character shown when there is no player data.</summary>
	public int defaultChar = 0;
	/// <summary>Seconds without a move before the hint shows a possible match.</summary>
	public float hintDelay = 5f;
	/// <summary>Enemy turns between attacks when the unit's data gives none.</summary>
	public int defaultEnemyTurns = 2;
	/// <summary>Percent of its attack a combo step adds, when the scene's combo counter gives none.</summary>
	public int perComboBonus = 25;

	private static PuzzleConstants s_instance;

	public static PuzzleConstants Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(PuzzleConstants)) as PuzzleConstants;
				if (s_instance == null)
				{
					s_instance = new GameObject("PuzzleConstants").AddComponent<PuzzleConstants>();
				}
			}
			return s_instance;
		}
	}
}
