// Stands in for HOTween's plugins: an end value with its own ease (PlugFloat, PlugColor) or a curved Vector3 path (PlugVector3Path).
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public abstract class ABSTweenPlugin
	{
		internal object m_value;
		internal string m_ease;
	}

	public class PlugVector3Path : ABSTweenPlugin
	{
		internal Vector3[] m_path;
		internal bool m_isRelative;

		// The member moves through every point of the path, from the first to the last.
		public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, bool p_isRelative, PathType p_pathType)
		{
			m_path = p_path;
			m_ease = p_easeType.ToString();
			m_isRelative = p_isRelative;
		}
	}
}

namespace Holoville.HOTween
{
	// PlugColor and PlugFloat are named by files that use Holoville.HOTween alone.
	public class PlugColor : Plugins.ABSTweenPlugin
	{
		public PlugColor(Color p_endVal)
		{
			m_value = p_endVal;
		}
	}

	public class PlugFloat : Plugins.ABSTweenPlugin
	{
		public PlugFloat(float p_endVal, EaseType p_easeType)
		{
			m_value = p_endVal;
			m_ease = p_easeType.ToString();
		}
	}
}
