// Playing a legacy Animation clip by name, at once or to its end.
using System.Collections;
using UnityEngine;

/// <summary>
/// Global, so callers need no using line. A missing Animation or clip plays nothing.
/// </summary>
public static class AnimationExtensions
{
	/// <summary>
	/// Plays the named clip from its start when the Animation has it; false otherwise.
	/// </summary>
	public static bool TryPlayClip(this Animation anim, string clipName)
	{
		if (anim == null || string.IsNullOrEmpty(clipName) || anim[clipName] == null)
		{
			return false;
		}
		return anim.Play(clipName);
	}

	/// <summary>
	/// Starts the clip at once on runner and returns the coroutine, which ends when the clip has
	/// played through once (a looping clip counts one length). Yield it to wait; ignore it to let
	/// the clip run. With holdLastFrame the clip is left sampled at its last frame.
	/// </summary>
	public static Coroutine PlayAnimationToEnd(this Animation anim, string clipName, bool holdLastFrame, MonoBehaviour runner)
	{
		return runner.StartCoroutine(PlayToEnd(anim, clipName, holdLastFrame));
	}

	static IEnumerator PlayToEnd(Animation anim, string clipName, bool holdLastFrame)
	{
		if (!anim.TryPlayClip(clipName))
		{
			yield break;
		}
		AnimationState state = anim[clipName];
		while (anim != null && anim.IsPlaying(clipName) && state.time < state.length)
		{
			yield return null;
		}
		if (holdLastFrame && anim != null)
		{
			state.enabled = true;
			state.normalizedTime = 1f;
			anim.Sample();
			state.enabled = false;
		}
	}
}
