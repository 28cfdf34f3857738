using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the evo_material_requirements table, keyed by rarity tier: how many materials of
/// each grade evolving a unit of that tier takes. Which material a grade means depends on the
/// unit's element (evo_material_element_mapping).
/// </summary>
public class MEvolutionMaterialRequirement : MBaseObject {

	// ';'-separated amounts, grade 1 first; 0 skips a grade.
	public string amounts;

	public MEvolutionMaterialRequirement() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		amounts = info.Get<string>("amounts");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("amounts", amounts);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_EVOLUTION_MATERIAL_REQ;
	}

	/// <summary>
	/// Material id to amount for a unit of the given element, or null when the element has no
	/// mapping row. Example: amounts "2;1" with element materials "1;6" gives {1: 2, 6: 1}.
	/// </summary>
	public Dictionary<uint, int> GetEvolutionMaterialRequirement(int element) {
		MEvolutionMaterialElementMapping mapping = GameUtility.GetMetaManager().GetMetaObject(element, GameConstant.TABLE_EVOLUTION_MATERIAL_MAPPING) as MEvolutionMaterialElementMapping;
		if (mapping == null) {
			return null;
		}
		Dictionary<uint, int> result = new Dictionary<uint, int>();
		string[] parts = string.IsNullOrEmpty(amounts) ? new string[0] : amounts.Split(';');
		for (int grade = 0; grade < parts.Length; ++grade) {
			int amount = Convert.ToInt32(parts[grade]);
			uint id = mapping.GetMaterialId(grade);
			if (amount <= 0 || id == 0) {
				continue;
			}
			int had;
			result.TryGetValue(id, out had);
			result[id] = had + amount;
		}
		return result;
	}
}
