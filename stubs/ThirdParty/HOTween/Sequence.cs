// Stands in for HOTween's Sequence: tweens and callbacks laid one after another on a timeline; created paused until Play.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float start;
			public ABSTweenComponent tween;
			public TweenDelegate.TweenCallbackWParms callback;
			public object[] callbackParms;
			public bool done;
		}

		readonly List<Item> m_items = new List<Item>();

		public Sequence() : this(new SequenceParms())
		{
		}

		public Sequence(SequenceParms p_parms)
		{
			loops = p_parms.m_loops;
			m_onComplete = p_parms.m_onComplete;
			m_paused = true;
			HOTween.Add(this);
		}

		// The tween leaves HOTween's own list and plays when the sequence reaches it.
		public float Append(ABSTweenComponent p_twMember)
		{
			HOTween.Remove(p_twMember);
			Item item = new Item();
			item.start = m_duration;
			item.tween = p_twMember;
			m_items.Add(item);
			m_duration += p_twMember.m_duration;
			return m_duration;
		}

		/// <summary>
		/// This stub's AppendCallback returns nothing, unlike HOTween's, which returns the
		/// sequence's duration as Append does.
		/// </summary>
		public void AppendCallback(TweenDelegate.TweenCallbackWParms p_callback, params object[] p_callbackParms)
		{
			Item item = new Item();
			item.start = m_duration;
			item.callback = p_callback;
			item.callbackParms = p_callbackParms;
			m_items.Add(item);
		}

		internal override void Render(float time)
		{
			foreach (Item item in m_items)
			{
				if (m_killed || time < item.start)
					return;
				if (item.done)
					continue;
				if (item.callback != null)
				{
					item.done = true;
					item.callback(new TweenEvent(item.callbackParms));
					continue;
				}
				ABSTweenComponent tw = item.tween;
				float local = time - item.start;
				if (tw.m_killed)
					item.done = true;
				else if (local < tw.m_duration)
					tw.Render(local);
				else
				{
					item.done = true;
					tw.Render(tw.m_duration);
					tw.m_complete = true;
					tw.FireComplete();
				}
			}
		}

		internal override void Rewind()
		{
			foreach (Item item in m_items)
			{
				item.done = false;
				if (item.tween != null)
					item.tween.m_complete = false;
			}
		}
	}
}
