using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// The player's progress on the quest map. reached_quest_id is the furthest level reached and
/// prev_reached_quest_id the one reached before it, until the map has shown the move
/// (GamePlayer.UpdatePrevReachedQuest). end_of_node_seen is the reached level whose end-of-map
/// notice was confirmed; b_reached_quest_clicked whether the reached level has been tapped.
/// Saved under the same names.
/// </summary>
public class ParentZone
{
	public uint reached_quest_id;
	public uint prev_reached_quest_id;
	public uint end_of_node_seen;
	public bool b_reached_quest_clicked;

	public ParentZone()
	{
	}

	public ParentZone(Dictionary<string, object> dictionary)
	{
		DictionaryExtended info = new DictionaryExtended(dictionary);
		reached_quest_id = info.Get<uint>("reached_quest_id");
		prev_reached_quest_id = info.Get<uint>("prev_reached_quest_id");
		end_of_node_seen = info.Get<uint>("end_of_node_seen");
		b_reached_quest_clicked = info.Get<bool>("b_reached_quest_clicked");
	}

	public Dictionary<string, object> ToDict()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add("reached_quest_id", reached_quest_id);
		result.Add("prev_reached_quest_id", prev_reached_quest_id);
		result.Add("end_of_node_seen", end_of_node_seen);
		result.Add("b_reached_quest_clicked", b_reached_quest_clicked);
		return result;
	}

	/// <summary>
	/// The level's row of the level_stats table; null when there is none.
	/// </summary>
	public MLevelStats GetLevelStatsByID(uint id)
	{
		return GameLoader.Instance.MetaDataManager.GetMetaObject(id, GameConstant.TABLE_LEVEL_STATS) as MLevelStats;
	}
}
