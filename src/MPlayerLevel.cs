using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the player_xp table, keyed by player level: the experience needed to reach the next
/// level and the squad cost the player may field at this level.
/// </summary>
public class MPlayerLevel : MBaseObject {

	public int xp_to_next_level;
	public int team_capacity_cap;

	public MPlayerLevel() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		xp_to_next_level = info.Get<int>("xp_to_next_level");
		team_capacity_cap = info.Get<int>("team_capacity_cap");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("xp_to_next_level", xp_to_next_level);
		dict.Add("team_capacity_cap", team_capacity_cap);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_PLAYER_XP;
	}
}
