using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the evo_material_element_mapping table, keyed by MUnit.enumUnitElement: the
/// evolution material that stands for each material grade for units of that element.
/// </summary>
public class MEvolutionMaterialElementMapping : MBaseObject {

	// ';'-separated evo_material_list ids, grade 1 first.
	public string materials;

	public MEvolutionMaterialElementMapping() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		materials = info.Get<string>("materials");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("materials", materials);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_EVOLUTION_MATERIAL_MAPPING;
	}

	/// <summary>The material id of a grade (0 based), or 0 when the row has none.</summary>
	public uint GetMaterialId(int grade) {
		string[] ids = string.IsNullOrEmpty(materials) ? new string[0] : materials.Split(';');
		return grade < ids.Length ? Convert.ToUInt32(ids[grade]) : 0;
	}
}
