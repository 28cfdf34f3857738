using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// The stars the player has earned on one quest level (GamePlayer.GetReward): cond1 for clearing
/// it, cond2 and cond3 for its two star objectives. Saved as {"cond1", "cond2", "cond3"}.
/// </summary>
public class QuestReward
{
	public bool cond1;
	public bool cond2;
	public bool cond3;

	public QuestReward()
	{
	}

	public QuestReward(Dictionary<string, object> dictionary)
	{
		DictionaryExtended info = new DictionaryExtended(dictionary);
		cond1 = info.Get<bool>("cond1");
		cond2 = info.Get<bool>("cond2");
		cond3 = info.Get<bool>("cond3");
	}

	/// <summary>
	/// The number of conditions met, 0 to 3.
	/// </summary>
	public int stars
	{
		get { return (cond1 ? 1 : 0) + (cond2 ? 1 : 0) + (cond3 ? 1 : 0); }
	}

	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("cond1", cond1);
		result.Add("cond2", cond2);
		result.Add("cond3", cond3);
		return result;
	}
}
