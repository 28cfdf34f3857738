// Stands in for HOTween's HOTween class: creates tweens and advances every running one each frame from a hidden driver object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		static readonly List<ABSTweenComponent> s_running = new List<ABSTweenComponent>();
		static HOTweenDriver s_driver;

		// The tween starts at once and takes the member's value as its start on its first frame.
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tweener = new Tweener(p_target, p_duration, p_parms);
			Add(tweener);
			return tweener;
		}

		internal static void Add(ABSTweenComponent component)
		{
			if (s_driver == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_driver = go.AddComponent<HOTweenDriver>();
			}
			s_running.Add(component);
		}

		internal static void Remove(ABSTweenComponent component)
		{
			s_running.Remove(component);
		}

		internal static void Step(float deltaTime)
		{
			foreach (ABSTweenComponent c in s_running.ToArray())
			{
				if (!c.m_paused && !c.m_killed && !c.isComplete)
				{
					try
					{
						c.Advance(deltaTime);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
				if (c.m_killed || c.isComplete)
					s_running.Remove(c);
			}
		}
	}

	internal sealed class HOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			HOTween.Step(Time.deltaTime);
		}
	}
}
