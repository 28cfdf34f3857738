// Stands in for NGUI's UIButtonTween (2.x): a click plays the tweens on tweenTarget; when they have all finished
// (at once when there are none) callWhenFinished is sent to eventReceiver.
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public GameObject eventReceiver;
	public string callWhenFinished;

	int mActive = 0;

	void OnClick()
	{
		if (enabled) Play(true);
	}

	public void Play(bool forward)
	{
		GameObject go = (tweenTarget != null) ? tweenTarget : gameObject;
		UITweener[] tweens = go.GetComponents<UITweener>();
		mActive = tweens.Length;
		foreach (UITweener tw in tweens)
		{
			tw.onFinished = OnTweenFinished;
			tw.Play(forward);
		}
		if (mActive == 0) Finish();
	}

	void OnTweenFinished(UITweener tween)
	{
		if (--mActive == 0) Finish();
	}

	void Finish()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
