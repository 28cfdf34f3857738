// Fits the board to the screen: the scale the gems and the board's scissor take on this screen.
using UnityEngine;

/// <summary>
/// The board is laid out for a 2:3 portrait screen (640 x 960). A screen as tall or taller keeps
/// scale 1; a wider one (e.g. 768 x 1024, 3:4) shrinks the board by (1024/768) / 1.5 = 0.889.
/// </summary>
public class PuzzleAspectRatio : MonoBehaviour
{
	public const float kDesignedRatio = 960f / 640f;

	private float m_offset = 1f;

	public float AROffset
	{
		get { return m_offset; }
	}

	void Awake()
	{
		if (Screen.width > 0)
		{
			m_offset = Mathf.Min(1f, ((float)Screen.height / Screen.width) / kDesignedRatio);
		}
	}
}
