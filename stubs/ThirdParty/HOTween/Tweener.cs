// Stands in for HOTween's Tweener: moves named fields or properties of one object from their values to targets with an ease.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		object m_target;
		string m_ease;
		List<TweenParms.PropValue> m_props;
		List<Channel> m_channels;

		// One tweened member: its value as components (a Quaternion as Euler angles), from start to end or along a path.
		class Channel
		{
			public PropertyInfo property;
			public FieldInfo field;
			public Type type;
			public float[] from;
			public float[] to;
			public Vector3[] path;
			public string ease;
		}

		internal Tweener(object target, float duration, TweenParms parms)
		{
			m_target = target;
			m_duration = duration;
			m_ease = parms.m_ease;
			m_props = parms.m_props;
			loops = parms.m_loops;
			m_onComplete = parms.m_onComplete;
			m_onCompleteWParms = parms.m_onCompleteWParms;
			m_onCompleteParms = parms.m_onCompleteParms;
		}

		internal override void Render(float time)
		{
			UnityEngine.Object unityTarget = m_target as UnityEngine.Object;
			if (m_target == null || (unityTarget is UnityEngine.Object && unityTarget == null))
			{
				// A destroyed target ends the tween without its callback.
				Kill();
				return;
			}
			if (m_channels == null)
				Startup();
			float t = m_duration > 0f ? Mathf.Clamp01(time / m_duration) : 1f;
			foreach (Channel c in m_channels)
			{
				float e = TweenMath.Ease(c.ease, t);
				object value;
				if (c.path != null)
					value = FromComponents(c.type, Components(TweenMath.PathPoint(c.path, e)));
				else
				{
					float[] v = new float[c.from.Length];
					for (int i = 0; i < v.Length; i++)
						v[i] = c.from[i] + (c.to[i] - c.from[i]) * e;
					value = FromComponents(c.type, v);
				}
				if (c.property != null)
					c.property.SetValue(m_target, value, null);
				else
					c.field.SetValue(m_target, value);
			}
		}

		void Startup()
		{
			m_channels = new List<Channel>();
			Type targetType = m_target.GetType();
			foreach (TweenParms.PropValue p in m_props)
			{
				Channel c = new Channel();
				c.property = targetType.GetProperty(p.name, BindingFlags.Public | BindingFlags.Instance);
				if (c.property == null)
					c.field = targetType.GetField(p.name, BindingFlags.Public | BindingFlags.Instance);
				if (c.property == null && c.field == null)
				{
					Debug.LogWarning("HOTween: " + targetType.Name + " has no member " + p.name);
					continue;
				}
				c.type = c.property != null ? c.property.PropertyType : c.field.FieldType;
				c.from = Components(c.property != null ? c.property.GetValue(m_target, null) : c.field.GetValue(m_target));
				c.ease = m_ease;
				object end = p.value;
				if (end is ABSTweenPlugin)
				{
					ABSTweenPlugin plug = (ABSTweenPlugin)end;
					if (plug.m_ease != null)
						c.ease = plug.m_ease;
					PlugVector3Path pathPlug = plug as PlugVector3Path;
					if (pathPlug != null)
					{
						c.path = (Vector3[])pathPlug.m_path.Clone();
						if (pathPlug.m_isRelative)
							for (int i = 0; i < c.path.Length; i++)
								c.path[i] += (Vector3)FromComponents(typeof(Vector3), c.from);
					}
					end = plug.m_value;
				}
				if (c.path == null)
				{
					c.to = Components(end);
					if (p.isRelative)
						for (int i = 0; i < c.to.Length; i++)
							c.to[i] += c.from[i];
				}
				m_channels.Add(c);
			}
		}

		static float[] Components(object v)
		{
			if (v is Vector3) { Vector3 a = (Vector3)v; return new float[] { a.x, a.y, a.z }; }
			if (v is Vector2) { Vector2 a = (Vector2)v; return new float[] { a.x, a.y }; }
			if (v is Color) { Color a = (Color)v; return new float[] { a.r, a.g, a.b, a.a }; }
			if (v is Quaternion) return Components(((Quaternion)v).eulerAngles);
			return new float[] { Convert.ToSingle(v) };
		}

		static object FromComponents(Type type, float[] v)
		{
			if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (type == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
			if (type == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], v[2]);
			if (type == typeof(int)) return (int)Math.Round(v[0]);
			return Convert.ChangeType(v[0], type);
		}
	}
}
