// Makes a notification mark (such as the "new" badge of a quest node) pulse: its scale swells and
// shrinks around the scale it had when added, and is restored when the component goes.
using UnityEngine;

public class NotificationAnimator : MonoBehaviour
{
	[SerializeField] private float m_amplitude = 0.15f;
	[SerializeField] private float m_period = 1f;

	private Vector3 m_baseScale;
	private float m_time;

	private void Awake()
	{
		m_baseScale = transform.localScale;
	}

	private void Update()
	{
		m_time += Time.deltaTime;
		float pulse = 1f + m_amplitude * Mathf.Abs(Mathf.Sin(m_time * Mathf.PI / m_period));
		transform.localScale = m_baseScale * pulse;
	}

	private void OnDisable()
	{
		transform.localScale = m_baseScale;
	}
}
