using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the unit_master_skills table: a unit's active or leader skill, its text keys and the
/// skill_sub_group rows it applies. Ids 10000 to 19999 are leader skills.
/// </summary>
public class MUnitMasterSkill : MBaseObject {

	public string _nm;
	public string _desc;
	// ';'-separated skill_sub_group ids, applied in this order.
	public string sub_skills;

	public MUnitMasterSkill() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		_desc = info.Get<string>("_desc");
		sub_skills = info.Get<string>("sub_skills");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("_desc", _desc);
		dict.Add("sub_skills", sub_skills);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_UNIT_MASTER_SKILLS;
	}

	public string SkillName { get { return _nm; } }
	public string SkillDescription { get { return _desc; } }

	/// <summary>
	/// The sub skills in list order. Ids missing from skill_sub_group are left out.
	/// </summary>
	public List<MSkillSubGroup> GetSubSkillList() {
		List<MSkillSubGroup> list = new List<MSkillSubGroup>();
		if (string.IsNullOrEmpty(sub_skills)) {
			return list;
		}
		GameMetaManager meta = GameUtility.GetMetaManager();
		foreach (string id in sub_skills.Split(';')) {
			MSkillSubGroup sub = meta.GetMetaObject(Convert.ToInt64(id), GameConstant.TABLE_SKILLS_SUB_GROUP) as MSkillSubGroup;
			if (sub != null) {
				list.Add(sub);
			}
		}
		return list;
	}
}
