using System.Collections.Generic;
using EvbeDor;
using GameParameters;

/// <summary>
/// The quest map's view of the meta data (level_stats, parent_zone, story, level_hero,
/// evo_material_list) joined with the player's progress (GamePlayer.zone and GamePlayer.rewards).
/// Levels form a chain from the first level of the first area, each opening the next through
/// UnlockLocationId. A level is completed once the player holds its QuestReward; the reached level
/// (ParentZone.reached_quest_id) is the first level of the chain not yet completed, or the last
/// one when all are. A building is a map node (MLevelStats.NodeId) and is unlocked once one of
/// its levels is completed or reached. A story chapter opens in the mission log when the level
/// with the chapter's ID is completed.
/// </summary>
public class QuestService : CSingleton
{
	private static GameMetaManager Meta
	{
		get { return (GameMetaManager)GameLoader.Instance.MetaDataManager; }
	}

	private static GamePlayer CurrentPlayer
	{
		get { return (GamePlayer)GameLoader.Instance.GameStateManager.GamePlayer; }
	}

	private static List<T> Rows<T>(string tableName) where T : MBaseObject, new()
	{
		List<T> rows = new List<T>(((MetaTable<T>)Meta.GetMetaTable(tableName)).data.Values);
		rows.Sort(delegate(T a, T b) { return a.ID.CompareTo(b.ID); });
		return rows;
	}

	public ParentZone GetZone()
	{
		return CurrentPlayer.zone;
	}

	/// <summary>
	/// Every level, in ID order, in a new list the caller may sort.
	/// </summary>
	public List<MLevelStats> GetAllLevels()
	{
		return Rows<MLevelStats>(GameConstant.TABLE_LEVEL_STATS);
	}

	/// <summary>
	/// The level row; null for an ID the table lacks (0 ends the chain).
	/// </summary>
	public MLevelStats GetLevelById(uint id)
	{
		return Meta.GetMetaObject(id, GameConstant.TABLE_LEVEL_STATS) as MLevelStats;
	}

	/// <summary>
	/// The first level of the area with the lowest ID; without areas, the level with the lowest ID.
	/// Null when there are no levels.
	/// </summary>
	public MLevelStats GetFirstLevel()
	{
		foreach (MParentZone zone in Rows<MParentZone>(GameConstant.TABLE_PARENT_ZONE))
		{
			MLevelStats level = GetLevelById(zone.first_level_id);
			if (level != null)
			{
				return level;
			}
		}
		List<MLevelStats> levels = GetAllLevels();
		return levels.Count > 0 ? levels[0] : null;
	}

	public bool CheckLevelCompleted(uint levelId)
	{
		return CurrentPlayer.GetReward(levelId) != null;
	}

	public bool IsReachedQuest(uint levelId)
	{
		return levelId != 0 && GetZone().reached_quest_id == levelId;
	}

	/// <summary>
	/// The stars earned on the level, 0 to 3.
	/// </summary>
	public int GetRewardLevel(uint levelId)
	{
		QuestReward reward = CurrentPlayer.GetReward(levelId);
		return reward != null ? reward.stars : 0;
	}

	/// <summary>
	/// The completed levels in ID order.
	/// </summary>
	public List<MLevelStats> CompletedLevels
	{
		get
		{
			List<MLevelStats> levels = GetAllLevels();
			levels.RemoveAll(delegate(MLevelStats level) { return !CheckLevelCompleted(level.ID); });
			return levels;
		}
	}

	/// <summary>
	/// The completed level furthest along the map (highest NodeId); an empty row (NodeId 0) when
	/// none is completed.
	/// </summary>
	public MLevelStats GetLatestCompleteLevel()
	{
		MLevelStats latest = new MLevelStats();
		foreach (MLevelStats level in CompletedLevels)
		{
			if (level.NodeId >= latest.NodeId)
			{
				latest = level;
			}
		}
		return latest;
	}

	/// <summary>
	/// Moves the reached level to the first level of the chain not yet completed (the last level
	/// when all are). A new player's previous reached level starts at the reached one, so the map
	/// has no move to show.
	/// </summary>
	public void RefreshZone()
	{
		MLevelStats level = GetFirstLevel();
		if (level == null)
		{
			return;
		}
		int steps = GetAllLevels().Count;
		while (CheckLevelCompleted(level.ID) && steps-- > 0)
		{
			MLevelStats next = GetLevelById(level.UnlockLocationId);
			if (next == null)
			{
				break;
			}
			level = next;
		}
		ParentZone zone = GetZone();
		if (zone.reached_quest_id != level.ID || zone.prev_reached_quest_id == 0)
		{
			zone.reached_quest_id = level.ID;
			if (zone.prev_reached_quest_id == 0)
			{
				zone.prev_reached_quest_id = level.ID;
			}
			CurrentPlayer.IsDirty = true;
		}
	}

	/// <summary>
	/// The map nodes that hold levels, ascending.
	/// </summary>
	public List<int> GetBuildingIDs()
	{
		List<int> ids = new List<int>();
		foreach (MLevelStats level in GetAllLevels())
		{
			if (!ids.Contains((int)level.NodeId))
			{
				ids.Add((int)level.NodeId);
			}
		}
		ids.Sort();
		return ids;
	}

	public bool CheckBuildingUnlocked(uint buildingId)
	{
		foreach (MLevelStats level in GetAllLevels())
		{
			if (level.NodeId == buildingId && (CheckLevelCompleted(level.ID) || IsReachedQuest(level.ID)))
			{
				return true;
			}
		}
		return false;
	}

	public MEvolutionMaterial GetMaterial(uint materialId)
	{
		return Meta.GetMetaObject(materialId, GameConstant.TABLE_EVO_MATERIAL_LIST) as MEvolutionMaterial;
	}

	public MStory GetStory(uint chapter)
	{
		return Meta.GetMetaObject(chapter, GameConstant.TABLE_STORY) as MStory;
	}

	/// <summary>
	/// The level_hero row of a Hero value; null when there is none.
	/// </summary>
	public MHero GetHero(uint heroId)
	{
		return Meta.GetMetaObject(heroId, GameConstant.TABLE_LEVEL_HERO) as MHero;
	}

	/// <summary>
	/// Adds to the mission log, unread, every story chapter whose level is now completed. Returns
	/// whether any chapter was added.
	/// </summary>
	public bool CheckNewMissionLog()
	{
		GamePlayer player = CurrentPlayer;
		bool added = false;
		foreach (MStory story in Rows<MStory>(GameConstant.TABLE_STORY))
		{
			int chapter = (int)story.ID;
			if (!player.missionLogDict.ContainsKey(chapter) && CheckLevelCompleted(story.ID))
			{
				player.missionLogDict[chapter] = MissionLogStatus.Unread;
				added = true;
			}
		}
		if (added)
		{
			player.IsDirty = true;
		}
		return added;
	}
}
