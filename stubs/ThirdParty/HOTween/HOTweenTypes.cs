// Stands in for HOTween's small types: EaseType, PathType, TweenEvent and the callback delegates (Core).
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInCubic,
		EaseOutQuart,
		EaseInExpo,
		EaseOutExpo,
		EaseOutElastic
	}

	public enum PathType
	{
		Curved
	}

	// What an end callback with parameters receives.
	public class TweenEvent
	{
		readonly object[] m_parms;

		internal TweenEvent(object[] parms)
		{
			m_parms = parms;
		}

		public object[] parms
		{
			get { return m_parms; }
		}
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}
