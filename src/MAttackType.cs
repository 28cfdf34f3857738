/*
 * Meta record for one attack type, holding a name and a description that are read from and written
 * back to its table dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

public class MAttackType : MBaseObject {

	public string _nm;
	public string _desc;
	
	public MAttackType() {
	}
	
	/// <summary>
	/// Reads the same "_nm" and "_desc" keys that ToDict writes, so a table saved by
	/// GameMetaManager loads back unchanged.
	/// </summary>
	public override void FromDict(DictionaryExtended info) {
        base.FromDict(info);
	    _nm = info.Get<string>("_nm");
		_desc = info.Get<string>("_desc");
	}

    public override Dictionary<string, object> ToDict(){
        Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("_desc", _desc);
		return dict;
    }
	
	public string Name{
		get { return _nm; }
	}

	public string Description{
		get { return _desc; }
	}
    public override string getTableName() {
        return GameConstant.TABLE_ATTACK_TYPE;
    }
}
