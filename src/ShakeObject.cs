/*
 * Plays short position shakes on this object's transform with HOTween: a damped vertical bounce on
 * request, or a diagonal shake started by setting _enableShake, which Update polls. Both share
 * shakeSequence, so a new shake is skipped while one is still running, and each tweens relative to
 * the local position at the moment it starts.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class ShakeObject : MonoBehaviour {

	Sequence shakeSequence;
	public bool _enableShake = false;

	public float kShakeTime = 0.025f;
	public float kShakeOffset = 0.5f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(_enableShake) {
		DoShake();
		}
	}

	/// <summary>
	/// Moves down by kShakeOffset, then up 0.75, down 0.5 and up 0.25 of it around the start point,
	/// then back; five steps of kShakeTime take 0.125 s by default.
	/// </summary>
	public void DoVertical()
	{

		if(shakeSequence != null && shakeSequence.isComplete == false)
			return;
		
		shakeSequence = new Sequence();

		Vector3 origPos = transform.localPosition;

		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(0,-kShakeOffset,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(0,kShakeOffset*0.75f,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(0,-kShakeOffset*0.5f,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(0,kShakeOffset*0.25f,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos).Ease(EaseType.Linear)));
	
		shakeSequence.Play();
	}

	void DoShake()
	{
		// The flag is cleared before the busy check, so a request made while a shake runs is
		// dropped rather than retried next frame.
		_enableShake = false;
	
		if(shakeSequence != null && shakeSequence.isComplete == false)
			return;

		// Two loops of eight 0.025 s tweens give a 0.4 s shake by default; each diagonal corner
		// returns to the origin before the next one.
		shakeSequence = new Sequence(new SequenceParms().Loops(2));
		
		Vector3 origPos = transform.localPosition;

		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(-kShakeOffset,-kShakeOffset,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(kShakeOffset,kShakeOffset,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(-kShakeOffset,kShakeOffset,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos + new Vector3(kShakeOffset,-kShakeOffset,0)).Ease(EaseType.Linear)));
		shakeSequence.Append(HOTween.To(transform, kShakeTime, new TweenParms().Prop("localPosition", origPos).Ease(EaseType.Linear)));
	
		shakeSequence.Play();
	}
}
