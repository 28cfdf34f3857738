using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the element_mods table. The id is the attacking MUnit.enumUnitElement; each field is
/// the damage factor against a defender of that element (1 neutral, 2 strong, 0.5 weak).
/// </summary>
public class MElementMods : MBaseObject {

	public float red;
	public float blue;
	public float green;
	public float purple;
	public float yellow;

	public MElementMods() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		red = info.Get<float>("red");
		blue = info.Get<float>("blue");
		green = info.Get<float>("green");
		purple = info.Get<float>("purple");
		yellow = info.Get<float>("yellow");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("red", red);
		dict.Add("blue", blue);
		dict.Add("green", green);
		dict.Add("purple", purple);
		dict.Add("yellow", yellow);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_ELEMENTS_MODS;
	}
}
