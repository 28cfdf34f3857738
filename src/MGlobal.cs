using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the dlc_global_assets table: a global asset bundle (a GlobalAssetCollection name
/// such as "g1") and the version the game expects of it.
/// </summary>
public class MGlobal : MBaseObject {

	public string _nm;
	public int ver;

	public MGlobal() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		ver = info.Get<int>("ver");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("ver", ver);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_GLOBAL;
	}
}
