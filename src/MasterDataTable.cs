using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// Lookups over the meta tables by the game's own keys.
/// </summary>
public static class MasterDataTable {

	/// <summary>The story table by chapter number, read afresh from the meta manager on each use.</summary>
	public static Dictionary<int, MStory> mission_dict {
		get {
			Dictionary<int, MStory> dict = new Dictionary<int, MStory>();
			MetaTable<MStory> table = GameUtility.GetMetaManager().GetMetaTable(GameConstant.TABLE_STORY) as MetaTable<MStory>;
			foreach (KeyValuePair<string, MStory> kvp in table.data) {
				dict[(int)kvp.Value.ID] = kvp.Value;
			}
			return dict;
		}
	}
}
