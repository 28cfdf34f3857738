// Walks the battle camera through the 3D terrain from one wave's waypoint to the next.
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Sits on the terrain next to its BackgroundWaypoints. Init places the mover (the main camera unless
/// set) at the terrain's start point and picks waypoint startPoint - 1 for the first wave; every
/// later StartMoving walks on to the next waypoint (the last one is kept past the end). IsMoving is
/// true while a walk runs.
/// </summary>
public class WaveTransitionController : MonoBehaviour
{
	public Transform mover;
	public float moveTime = 1.5f;

	private BackgroundWaypoints m_waypoints;
	private Tweener m_walk;

	public void Init(int startPoint)
	{
		m_waypoints = GetComponent<BackgroundWaypoints>();
		if (mover == null && Camera.main != null)
		{
			mover = Camera.main.transform;
		}
		if (m_waypoints == null || m_waypoints.waveWayPoint == null || m_waypoints.waveWayPoint.Length == 0)
		{
			m_waypoints = null;
			return;
		}
		m_waypoints.WayPointIndex = Mathf.Clamp(startPoint - 1, 0, m_waypoints.waveWayPoint.Length - 1);
		if (mover != null && m_waypoints.startPoint != null)
		{
			mover.position = m_waypoints.startPoint.transform.position;
		}
	}

	public void StartMoving(bool firstWave)
	{
		if (m_waypoints == null || mover == null)
		{
			return;
		}
		Vector3 target = firstWave ? m_waypoints.GetCurrentWayPoint() : m_waypoints.IncrementWayPointIndex();
		m_walk = HOTween.To(mover, moveTime, new TweenParms().Prop("position", target).Ease(EaseType.EaseOutSine));
	}

	public bool IsMoving()
	{
		return m_walk != null && !m_walk.isComplete;
	}
}
