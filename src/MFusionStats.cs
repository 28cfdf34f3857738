using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the fusion_stats table, keyed by the rarity tier of the unit used up: the experience
/// it gives per level of its own, and the coins fusion costs per level of the unit enhanced.
/// </summary>
public class MFusionStats : MBaseObject {

	public int xp;
	public int cost;

	public MFusionStats() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		xp = info.Get<int>("xp");
		cost = info.Get<int>("cost");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("xp", xp);
		dict.Add("cost", cost);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_FUSION_STATS;
	}
}
