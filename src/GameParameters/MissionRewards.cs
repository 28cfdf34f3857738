using System;
using System.Collections.Generic;

namespace GameParameters
{
	public static class MissionRewards
	{
		/// <summary>
		/// The unit entries of a story's reward text (MStory.RewardItemID, entries "kind:value" split
		/// by ';'), each split at its last ':' into "unit:id" and the count: "coins:500;unit:61:2"
		/// gives ("unit:61", "2"). Other entries are left out; empty text gives an empty list.
		/// </summary>
		public static List<KeyValuePair<string, string>> getMissionUnitRewards(string rewardItemID)
		{
			List<KeyValuePair<string, string>> units = new List<KeyValuePair<string, string>>();
			if (string.IsNullOrEmpty(rewardItemID))
			{
				return units;
			}
			foreach (string entry in rewardItemID.Split(';'))
			{
				int last = entry.LastIndexOf(':');
				if (entry.StartsWith("unit:", StringComparison.Ordinal) && last > 5)
				{
					units.Add(new KeyValuePair<string, string>(entry.Substring(0, last), entry.Substring(last + 1)));
				}
			}
			return units;
		}
	}
}
