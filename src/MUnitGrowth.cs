using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the unit_growth table, keyed by rarity tier: the usual per-level gains of a unit of
/// that tier, ';'-separated per UNIT_LEVEL_JUMP bracket in the form of MUnit's gain strings.
/// </summary>
public class MUnitGrowth : MBaseObject {

	public string gain_hp;
	public string gain_attack;
	public string gain_recovery;
	public string gain_defence;

	public MUnitGrowth() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		gain_hp = info.Get<string>("gain_hp");
		gain_attack = info.Get<string>("gain_attack");
		gain_recovery = info.Get<string>("gain_recovery");
		gain_defence = info.Get<string>("gain_defence");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("gain_hp", gain_hp);
		dict.Add("gain_attack", gain_attack);
		dict.Add("gain_recovery", gain_recovery);
		dict.Add("gain_defence", gain_defence);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_UNIT_GROWTH;
	}
}
