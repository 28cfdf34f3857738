using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the class_type table: the factors a unit class applies to HP, attack and recovery.
/// The id is class - 1 + rank * 10 (Unit.GetMetaClassType), so rank 1 uses ids 10 to 15.
/// </summary>
public class MClassType : MBaseObject {

	public string _nm;
	public float hp;
	public float attack;
	public float recovery;

	public MClassType() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		hp = info.Get<float>("hp");
		attack = info.Get<float>("attack");
		recovery = info.Get<float>("recovery");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("hp", hp);
		dict.Add("attack", attack);
		dict.Add("recovery", recovery);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_CLASS_TYPE;
	}

	public string Name { get { return _nm; } }
	public float HP { get { return hp; } }
	public float Attack { get { return attack; } }
	public float Recovery { get { return recovery; } }
}
