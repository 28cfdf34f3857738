// The scrolling 2D background of the battle: its layers slide by while the squad walks to a wave.
using UnityEngine;

/// <summary>
/// Each layer moves left at its own speed (layerSpeeds, units per second) for walkTime seconds after
/// StartMovingWithTurns; ResetBackgroundV2 puts every layer back where it started.
/// </summary>
public class BattleBackground : MonoBehaviour
{
	public Transform[] layers;
	public float[] layerSpeeds;
	public float walkTime = 1.5f;

	private Vector3[] m_startPositions;
	private float m_walkLeft;

	void Awake()
	{
		m_startPositions = new Vector3[layers != null ? layers.Length : 0];
		for (int i = 0; i < m_startPositions.Length; ++i)
		{
			m_startPositions[i] = layers[i] != null ? layers[i].localPosition : Vector3.zero;
		}
	}

	void Update()
	{
		if (m_walkLeft <= 0f)
		{
			return;
		}
		m_walkLeft -= Time.deltaTime;
		for (int i = 0; i < m_startPositions.Length; ++i)
		{
			if (layers[i] != null && layerSpeeds != null && i < layerSpeeds.Length)
			{
				layers[i].localPosition += Vector3.left * layerSpeeds[i] * Time.deltaTime;
			}
		}
	}

	public void ResetBackgroundV2()
	{
		m_walkLeft = 0f;
		for (int i = 0; i < m_startPositions.Length; ++i)
		{
			if (layers[i] != null)
			{
				layers[i].localPosition = m_startPositions[i];
			}
		}
	}

	public void StartMovingWithTurns()
	{
		m_walkLeft = walkTime;
	}
}
