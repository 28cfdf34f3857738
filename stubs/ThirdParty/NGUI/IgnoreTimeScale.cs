// Stands in for NGUI's IgnoreTimeScale (2.x): a behaviour that measures frame time unaffected by Time.timeScale.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mRealTime = 0f;
	float mRealDelta = 0f;

	/// <summary>Seconds between the last two UpdateRealTimeDelta calls.</summary>
	public float realTimeDelta { get { return mRealDelta; } }

	protected virtual void OnEnable()
	{
		mRealDelta = 0f;
		mRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>Measures the real time since the last call (or since OnEnable), at most a second.</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		mRealDelta = Mathf.Clamp(now - mRealTime, 0f, 1f);
		mRealTime = now;
		return mRealDelta;
	}
}
