using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the evo_material_list table: an evolution material and its name.
/// </summary>
public class MEvolutionMaterial : MBaseObject {

	public string _nm;

	public MEvolutionMaterial() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_EVO_MATERIAL_LIST;
	}

	public string MaterialName { get { return _nm; } }

	/// <summary>The thumbnail under the material id, e.g. Textures/EvolveMatThumbnails/3.</summary>
	public Texture GetMaterialTexture() {
		return Resources.Load(BH6Constants.BH6_EVOLVE_MATERIAL_THUMBNAILS_DIRECTORY + ID.ToString(), typeof(Texture)) as Texture;
	}
}
