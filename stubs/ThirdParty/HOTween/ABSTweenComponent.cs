// Stands in for HOTween's ABSTweenComponent, the base of Tweener and Sequence: time, loops, play state and the end callback.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTweenComponent
	{
		internal float m_duration;
		internal float m_elapsed;
		internal int m_doneLoops;
		internal bool m_paused;
		internal bool m_killed;
		internal bool m_complete;
		internal TweenDelegate.TweenCallback m_onComplete;
		internal TweenDelegate.TweenCallbackWParms m_onCompleteWParms;
		internal object[] m_onCompleteParms;

		// Number of times it plays; -1 plays forever.
		public int loops = 1;

		public bool isComplete
		{
			get { return m_complete; }
		}

		public void Play()
		{
			m_paused = false;
		}

		public void Pause()
		{
			m_paused = true;
		}

		public void Kill()
		{
			m_killed = true;
			HOTween.Remove(this);
		}

		// Shows the state at the given time of the current loop (0..duration).
		internal abstract void Render(float time);

		// Makes the next loop start over.
		internal virtual void Rewind()
		{
		}

		internal void Advance(float deltaTime)
		{
			m_elapsed += deltaTime;
			while (!m_killed)
			{
				if (m_elapsed < m_duration)
				{
					Render(m_elapsed);
					return;
				}
				Render(m_duration);
				if (m_killed)
					return;
				m_doneLoops++;
				if (loops >= 0 && m_doneLoops >= loops)
				{
					m_complete = true;
					FireComplete();
					return;
				}
				m_elapsed -= m_duration;
				Rewind();
				if (m_duration <= 0f)
					return;
			}
		}

		internal void FireComplete()
		{
			if (m_onComplete != null)
				m_onComplete();
			if (m_onCompleteWParms != null)
				m_onCompleteWParms(new TweenEvent(m_onCompleteParms));
		}
	}
}
