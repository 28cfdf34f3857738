using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the level_rewards table: the diamonds a level gives the first time it is cleared
/// with the given number of stars.
/// </summary>
public class MLevelReward : MBaseObject {

	public uint level_id;
	public int stars;
	public int reward_diamonds;

	public MLevelReward() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		level_id = info.Get<uint>("level_id");
		stars = info.Get<int>("stars");
		reward_diamonds = info.Get<int>("reward_diamonds");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("level_id", level_id);
		dict.Add("stars", stars);
		dict.Add("reward_diamonds", reward_diamonds);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_LEVEL_REWARD;
	}
}
