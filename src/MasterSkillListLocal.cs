using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// The master skills shipped with the game (the unit_master_skills default data), for skills the
/// meta data from the server lacks.
/// </summary>
public class MasterSkillListLocal : MonoBehaviour {

	private MetaTable<MUnitMasterSkill> m_skills;

	/// <summary>The shipped skill with this id, or null.</summary>
	public MUnitMasterSkill GetMasterSkill(uint skillID) {
		if (m_skills == null) {
			m_skills = new MetaTable<MUnitMasterSkill>();
			TextAsset asset = Resources.Load("DefaultState/" + GameConstant.TABLE_UNIT_MASTER_SKILLS) as TextAsset;
			if (asset != null) {
				// The same base64 gzip JSON that GameMetaManager.LoadFromDisk reads.
				string json = Ionic.Zlib.GZipStream.UncompressString(EvbeDorUtilities.DecodeBase64String(asset.text));
				m_skills.FromDict(new DictionaryExtended(JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json)));
			}
		}
		return m_skills.getObject(skillID) as MUnitMasterSkill;
	}
}
