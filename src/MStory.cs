using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the story table, keyed by chapter. The rewards are one string of ';'-separated
/// entries "kind:value": coins, diamonds, social_currency, energy and hero_power take an amount,
/// unit and evo_mat take "id:count". Example: "coins:500;unit:61:1;evo_mat:3:2".
/// </summary>
public class MStory : MBaseObject {

	public string reward_item_id;

	public MStory() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		reward_item_id = info.Get<string>("reward_item_id");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("reward_item_id", reward_item_id);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_STORY;
	}

	public string RewardItemID { get { return reward_item_id; } }

	/// <summary>The reward entries in order, split at their first ':' into kind and value.</summary>
	public List<KeyValuePair<string, string>> GetRewardList() {
		List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
		if (string.IsNullOrEmpty(reward_item_id)) {
			return list;
		}
		foreach (string entry in reward_item_id.Split(';')) {
			int colon = entry.IndexOf(':');
			if (colon > 0) {
				list.Add(new KeyValuePair<string, string>(entry.Substring(0, colon), entry.Substring(colon + 1)));
			}
		}
		return list;
	}

	public bool HasRewards() {
		return GetRewardList().Count > 0;
	}
}
