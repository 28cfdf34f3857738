using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A special event as the server describes it: its name (a text key), the level it opens and the
/// time (unix seconds) it ends. It belongs to no local table.
/// </summary>
public class MEventData : MBaseObject {

	public string _nm;
	public uint level_id;
	public long end_time;

	public MEventData() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		level_id = info.Get<uint>("level_id");
		end_time = info.Get<long>("end_time");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("level_id", level_id);
		dict.Add("end_time", end_time);
		return dict;
	}

	public override string getTableName() {
		return string.Empty;
	}
}
