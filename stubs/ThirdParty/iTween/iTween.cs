// Stands in for iTween: a component added to the target that moves its transform over the engine's frames, and PutOnPath.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInSine,
		easeOutCirc
	}

	bool m_by;
	bool m_isLocal;
	float m_time = 1f;
	float m_delay;
	string m_ease = "easeOutExpo";
	Hashtable m_args;
	bool m_started;
	float m_elapsed;
	Vector3 m_from;
	Vector3 m_to;

	// Pairs of key and value: Hash("time", 0.5f, "easetype", iTween.EaseType.linear).
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	// Keys: x, y, z (the coordinates to reach), islocal, time, delay, easetype.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	// Keys: amount (moved along the object's own axes), time, delay, easetype.
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	// Puts the object at percent (0..1) along the curve through the path's points.
	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		target.transform.position = TweenMath.PathPoint(path, Mathf.Clamp01(percent));
	}

	static void Launch(GameObject target, Hashtable args, bool by)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_by = by;
		tween.m_args = args;
		if (args.ContainsKey("time")) tween.m_time = Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay")) tween.m_delay = Convert.ToSingle(args["delay"]);
		if (args.ContainsKey("islocal")) tween.m_isLocal = (bool)args["islocal"];
		if (args.ContainsKey("easetype")) tween.m_ease = args["easetype"].ToString();
	}

	void Update()
	{
		if (!m_started)
		{
			m_delay -= Time.deltaTime;
			if (m_delay > 0f)
				return;
			TweenStart();
		}
		m_elapsed += Time.deltaTime;
		float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		float e = TweenMath.Ease(m_ease, t);
		Vector3 p = m_from + (m_to - m_from) * e;
		if (m_isLocal)
			transform.localPosition = p;
		else
			transform.position = p;
		if (t >= 1f)
			Destroy(this);
	}

	// A move that starts stops the moves already running on the same object.
	void TweenStart()
	{
		m_started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.m_started)
				Destroy(other);
		m_from = m_isLocal ? transform.localPosition : transform.position;
		if (m_by)
			m_to = m_from + transform.rotation * (Vector3)m_args["amount"];
		else
		{
			m_to = m_from;
			if (m_args.ContainsKey("x")) m_to.x = Convert.ToSingle(m_args["x"]);
			if (m_args.ContainsKey("y")) m_to.y = Convert.ToSingle(m_args["y"]);
			if (m_args.ContainsKey("z")) m_to.z = Convert.ToSingle(m_args["z"]);
		}
	}
}
