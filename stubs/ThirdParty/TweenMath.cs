// Stands in for the easing curves and Catmull-Rom paths that HOTween and iTween compute internally.
using System;
using UnityEngine;

internal static class TweenMath
{
	// t runs 0..1; the name is an ease name of either library in any casing ("EaseOutSine", "easeInSine", "linear").
	public static float Ease(string name, float t)
	{
		string n = name.ToLowerInvariant();
		if (n.StartsWith("ease")) n = n.Substring(4);
		const float halfPi = (float)(Math.PI / 2.0);
		switch (n)
		{
			case "insine": return 1f - (float)Math.Cos(t * halfPi);
			case "outsine": return (float)Math.Sin(t * halfPi);
			case "outquad": return t * (2f - t);
			case "incubic": return t * t * t;
			case "outquart": { float u = 1f - t; return 1f - u * u * u * u; }
			case "inexpo": return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1f));
			case "outexpo": return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case "outcirc": { float u = t - 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - u * u)); }
			case "outelastic":
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - 0.075) * (2.0 * Math.PI) / 0.3)) + 1f;
			default: return t;
		}
	}

	// Point at t (0..1) on a Catmull-Rom curve through the points, each segment taking an equal share of t.
	public static Vector3 PathPoint(Vector3[] p, float t)
	{
		int n = p.Length;
		if (n == 1) return p[0];
		int segs = n - 1;
		float u = t * segs;
		int i = Math.Min(Math.Max((int)Math.Floor(u), 0), segs - 1);
		u -= i;
		Vector3 a = i > 0 ? p[i - 1] : p[0] * 2f - p[1];
		Vector3 b = p[i];
		Vector3 c = p[i + 1];
		Vector3 d = i + 2 < n ? p[i + 2] : p[n - 1] * 2f - p[n - 2];
		return 0.5f * (b * 2f + (c - a) * u + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (b * 3f - a - c * 3f + d) * (u * u * u));
	}
}
