using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the level_hero table, keyed by the Hero value: the hero's name (a text key) and the
/// description the hero popup shows.
/// </summary>
public class MHero : MBaseObject {

	public string _nm;
	public string _desc;

	public MHero() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		_desc = info.Get<string>("_desc");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("_desc", _desc);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_LEVEL_HERO;
	}

	public string Name { get { return _nm; } }
	public string Description { get { return _desc; } }
}
