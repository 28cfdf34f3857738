// Stands in for NGUI's SpringPosition (2.x): springs an object's position to a target, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = NGUIMath.SpringLerp(pos, target, strength, Time.deltaTime);
		bool done = (target - pos).magnitude < 0.05f;
		if (done) pos = target;
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
	}

	/// <summary>Starts (or retargets) the spring on go toward the local position pos.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
