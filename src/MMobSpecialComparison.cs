using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the mob_special_comparison table: the condition (a text key naming a comparison,
/// e.g. "HP_LESS_THAN") and its value under which a mob special skill fires.
/// </summary>
public class MMobSpecialComparison : MBaseObject {

	public string _nm;
	public int value;

	public MMobSpecialComparison() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		value = info.Get<int>("value");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("value", value);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_MOB_SPECIAL_COMPARISION;
	}
}
