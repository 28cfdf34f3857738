using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the master_loot_list table: a drop a level's enemies can leave. RewardType 2 is an
/// evolution material (EvolveMaterialId), 3 a unit (Name BH6Constants.LOOT_UNIT), 4 coins; MobId is
/// the enemy unit that drops it and chance its percent per kill.
/// </summary>
public class MMasterLoot : MBaseObject {

	public string _nm;
	public int reward_type;
	public int evolve_material_id;
	public uint mob_id;
	public int chance;

	public MMasterLoot() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		reward_type = info.Get<int>("reward_type");
		evolve_material_id = info.Get<int>("evolve_material_id");
		mob_id = info.Get<uint>("mob_id");
		chance = info.Get<int>("chance");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("reward_type", reward_type);
		dict.Add("evolve_material_id", evolve_material_id);
		dict.Add("mob_id", mob_id);
		dict.Add("chance", chance);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_MASTER_LOOT_LIST;
	}

	public string Name { get { return _nm != null ? _nm : string.Empty; } }
	public int RewardType { get { return reward_type; } }
	public int EvolveMaterialId { get { return evolve_material_id; } }
	public uint MobId { get { return mob_id; } }

	/// <summary>
	/// Sort order for loot lists: by reward type (materials before units), then material id, then
	/// row id.
	/// </summary>
	public static int CompareLoots(MMasterLoot a, MMasterLoot b) {
		if (a.reward_type != b.reward_type) {
			return a.reward_type.CompareTo(b.reward_type);
		}
		if (a.evolve_material_id != b.evolve_material_id) {
			return a.evolve_material_id.CompareTo(b.evolve_material_id);
		}
		return a.ID.CompareTo(b.ID);
	}
}
