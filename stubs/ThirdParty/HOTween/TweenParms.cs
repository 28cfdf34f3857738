// Stands in for HOTween's TweenParms and SequenceParms: the fluent settings of a tween or sequence.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal struct PropValue
		{
			public string name;
			public object value;
			public bool isRelative;
		}

		internal List<PropValue> m_props = new List<PropValue>();
		// HOTween's default ease.
		internal string m_ease = "EaseOutQuad";
		internal int m_loops = 1;
		internal TweenDelegate.TweenCallback m_onComplete;
		internal TweenDelegate.TweenCallbackWParms m_onCompleteWParms;
		internal object[] m_onCompleteParms;

		// The value is the end value of the member, or a plugin (PlugColor, PlugFloat, PlugVector3Path).
		public TweenParms Prop(string p_propName, object p_endValOrPlugin)
		{
			return Prop(p_propName, p_endValOrPlugin, false);
		}

		public TweenParms Prop(string p_propName, object p_endValOrPlugin, bool p_isRelative)
		{
			PropValue p = new PropValue();
			p.name = p_propName;
			p.value = p_endValOrPlugin;
			p.isRelative = p_isRelative;
			m_props.Add(p);
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			m_ease = p_easeType.ToString();
			return this;
		}

		public TweenParms Loops(int p_loops)
		{
			m_loops = p_loops;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			m_onComplete = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			m_onCompleteWParms = p_function;
			m_onCompleteParms = p_funcParms;
			return this;
		}
	}

	public class SequenceParms
	{
		internal int m_loops = 1;
		internal TweenDelegate.TweenCallback m_onComplete;

		public SequenceParms Loops(int p_loops)
		{
			m_loops = p_loops;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			m_onComplete = p_function;
			return this;
		}
	}
}
