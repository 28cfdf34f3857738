// Stands in for NGUI's TweenAlpha (2.x): fades the widgets on an object and below it.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget[] mWidgets;

	public float alpha
	{
		get
		{
			if (mWidgets == null) mWidgets = GetComponentsInChildren<UIWidget>(true);
			return (mWidgets.Length > 0) ? mWidgets[0].alpha : 1f;
		}
		set
		{
			if (mWidgets == null) mWidgets = GetComponentsInChildren<UIWidget>(true);
			foreach (UIWidget w in mWidgets)
				if (w != null) w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
