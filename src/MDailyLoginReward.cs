using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the daily_login_thirty_day table, keyed by login day (1 to 30). For units and
/// evolution materials the amount is the unit or material id.
/// </summary>
public class MDailyLoginReward : MBaseObject {

	public enum DailyLoginRewardType {
		Gold = 1,
		Diamonds,
		SocialPoints,
		Energy,
		HeroPower,
		Unit,
		EvolutionMaterial
	}

	public int reward_type;
	public int reward_amount;

	public MDailyLoginReward() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		reward_type = info.Get<int>("reward_type");
		reward_amount = info.Get<int>("reward_amount");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("reward_type", reward_type);
		dict.Add("reward_amount", reward_amount);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_DAILY_BONUS;
	}

	public DailyLoginRewardType RewardType { get { return (DailyLoginRewardType)reward_type; } }
	public int RewardAmount { get { return reward_amount; } }
}
