using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the parent_zone table: an area of the quest map, its name (a text key) and the
/// level the area starts with. Levels name their area in MLevelStats.ParentZoneId.
/// </summary>
public class MParentZone : MBaseObject {

	public string _nm;
	public uint first_level_id;

	public MParentZone() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		first_level_id = info.Get<uint>("first_level_id");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("first_level_id", first_level_id);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_PARENT_ZONE;
	}
}
