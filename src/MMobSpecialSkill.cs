using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// A special skill of a mob or boss group (an entry of MMobGroup.special): which skill, named by
/// the text key "ENEMY_SKILLS_" + MobSpecialId, and how many gems the combo shield needs.
/// </summary>
public class MMobSpecialSkill : MBaseObject {

	public int mob_special_id;
	public int number_of_cast;

	public MMobSpecialSkill() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		mob_special_id = info.Get<int>("mob_special_id");
		number_of_cast = info.Get<int>("number_of_cast");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("mob_special_id", mob_special_id);
		dict.Add("number_of_cast", number_of_cast);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_MOB_GROUP;
	}

	public int MobSpecialId { get { return mob_special_id; } }
	public int NumberOfCast { get { return number_of_cast; } }
}
