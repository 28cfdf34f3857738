// Stands in for the publisher's analytics SDK (Cytera.DMOAnalytics): keeps the events it is given in memory and sends nothing.
using System.Collections.Generic;

namespace Cytera.DMOAnalytics
{
	public class DMOAnalytics
	{
		public class AnalyticsEvent
		{
			public string name;
			public Dictionary<string, object> parameters;
		}

		static DMOAnalytics s_shared;

		// Every event logged so far, oldest first.
		public readonly List<AnalyticsEvent> RecordedEvents = new List<AnalyticsEvent>();

		public static DMOAnalytics SharedAnalytics
		{
			get
			{
				if (s_shared == null)
					s_shared = new DMOAnalytics();
				return s_shared;
			}
		}

		public void LogAnalyticsEventWithContext(string eventName, Dictionary<string, object> context)
		{
			Record(eventName, context);
		}

		// Recorded under the event name "game_action".
		public void LogGameAction(Dictionary<string, object> gameAction)
		{
			Record("game_action", gameAction);
		}

		void Record(string eventName, Dictionary<string, object> parameters)
		{
			AnalyticsEvent e = new AnalyticsEvent();
			e.name = eventName;
			e.parameters = parameters != null ? new Dictionary<string, object>(parameters) : null;
			RecordedEvents.Add(e);
		}
	}
}
