// A layer of the quest map that follows the map's leading layer (the foremost ground, which the
// slider and drags move) along x at m_ratio of its movement, for parallax. Init takes the start
// positions of both.
using UnityEngine;

public class HQuestBGFollow : MonoBehaviour
{
	[SerializeField] private Transform m_target;
	[SerializeField] private float m_ratio = 1f;

	private Vector3 m_start;
	private float m_targetStartX;
	private bool m_ready;

	public void Init()
	{
		m_start = transform.localPosition;
		m_targetStartX = (m_target != null) ? m_target.localPosition.x : 0f;
		m_ready = m_target != null;
	}

	private void LateUpdate()
	{
		if (m_ready)
		{
			float moved = m_target.localPosition.x - m_targetStartX;
			transform.localPosition = new Vector3(m_start.x + moved * m_ratio, transform.localPosition.y, transform.localPosition.z);
		}
	}
}
