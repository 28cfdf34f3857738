using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the mob_group table: the enemies of one wave ("mobs", each in the form MobUnit
/// reads) and their special skills ("special", by key; null when the group has none).
/// </summary>
public class MMobGroup : MBaseObject {

	public Dictionary<string, MMobSpecialSkill> special;
	// Kept as read, so that loading the table needs no game objects; Mobs builds the units.
	private object[] m_mobData;
	private List<MobUnit> m_mobs;

	public MMobGroup() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		m_mobData = info.Get<object[]>("mobs");
		m_mobs = null;
		special = null;
		Dictionary<string, object> skills = info.Get<Dictionary<string, object>>("special");
		if (skills != null) {
			special = new Dictionary<string, MMobSpecialSkill>();
			foreach (KeyValuePair<string, object> kvp in skills) {
				MMobSpecialSkill skill = new MMobSpecialSkill();
				skill.FromDict(new DictionaryExtended(kvp.Value as Dictionary<string, object>));
				special.Add(kvp.Key, skill);
			}
		}
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("mobs", m_mobData != null ? m_mobData : new object[0]);
		if (special != null) {
			Dictionary<string, object> skills = new Dictionary<string, object>();
			foreach (KeyValuePair<string, MMobSpecialSkill> kvp in special) {
				skills.Add(kvp.Key, kvp.Value.ToDict());
			}
			dict.Add("special", skills);
		}
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_MOB_GROUP;
	}

	/// <summary>The group's enemies, built once on first use.</summary>
	/// <summary>The row id under the name SceneService looks groups up by.</summary>
	public uint id { get { return _id; } }

	public List<MobUnit> Mobs {
		get {
			if (m_mobs == null) {
				m_mobs = new List<MobUnit>();
				if (m_mobData != null) {
					foreach (object d in m_mobData) {
						m_mobs.Add(new MobUnit(d as Dictionary<string, object>));
					}
				}
			}
			return m_mobs;
		}
	}
}
