using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// One row of the level_stats table: a quest level, where it sits on the map, what it costs, its
/// waves (a mob group per wave, the boss group last), its star goals and its rewards. Lists are
/// ';'-separated strings; rewards are "id:count" entries.
/// </summary>
public class MLevelStats : MBaseObject {

	public string _nm;
	public uint level_id;
	public uint node_id;
	public uint unlock_location_id;
	public uint parent_zone_id;
	public int cost_stamina;
	public string mob_groups;
	public uint boss_group;
	public int star2_type;
	public int star2_value;
	public int star3_type;
	public int star3_value;
	public int reward_coins;
	public int reward_diamonds;
	public int reward_hero_power;
	public int reward_social_points;
	public string unit_rewards;
	public string evo_rewards;
	public string loot;
	public int money;
	public string terrain;
	public int start_point;
	public string normal_bgm;
	public string boss_bgm;

	public MLevelStats() {
	}

	public override void FromDict(DictionaryExtended info) {
		base.FromDict(info);
		_nm = info.Get<string>("_nm");
		level_id = info.Get<uint>("level_id");
		node_id = info.Get<uint>("node_id");
		unlock_location_id = info.Get<uint>("unlock_location_id");
		parent_zone_id = info.Get<uint>("parent_zone_id");
		cost_stamina = info.Get<int>("cost_stamina");
		mob_groups = info.Get<string>("mob_groups");
		boss_group = info.Get<uint>("boss_group");
		star2_type = info.Get<int>("star2_type");
		star2_value = info.Get<int>("star2_value");
		star3_type = info.Get<int>("star3_type");
		star3_value = info.Get<int>("star3_value");
		reward_coins = info.Get<int>("reward_coins");
		reward_diamonds = info.Get<int>("reward_diamonds");
		reward_hero_power = info.Get<int>("reward_hero_power");
		reward_social_points = info.Get<int>("reward_social_points");
		unit_rewards = info.Get<string>("unit_rewards");
		evo_rewards = info.Get<string>("evo_rewards");
		loot = info.Get<string>("loot");
		money = info.Get<int>("money");
		terrain = info.Get<string>("terrain");
		start_point = info.Get<int>("start_point");
		normal_bgm = info.Get<string>("normal_bgm");
		boss_bgm = info.Get<string>("boss_bgm");
	}

	public override Dictionary<string, object> ToDict() {
		Dictionary<string, object> dict = base.ToDict();
		dict.Add("_nm", _nm);
		dict.Add("level_id", level_id);
		dict.Add("node_id", node_id);
		dict.Add("unlock_location_id", unlock_location_id);
		dict.Add("parent_zone_id", parent_zone_id);
		dict.Add("cost_stamina", cost_stamina);
		dict.Add("mob_groups", mob_groups);
		dict.Add("boss_group", boss_group);
		dict.Add("star2_type", star2_type);
		dict.Add("star2_value", star2_value);
		dict.Add("star3_type", star3_type);
		dict.Add("star3_value", star3_value);
		dict.Add("reward_coins", reward_coins);
		dict.Add("reward_diamonds", reward_diamonds);
		dict.Add("reward_hero_power", reward_hero_power);
		dict.Add("reward_social_points", reward_social_points);
		dict.Add("unit_rewards", unit_rewards);
		dict.Add("evo_rewards", evo_rewards);
		dict.Add("loot", loot);
		dict.Add("money", money);
		dict.Add("terrain", terrain);
		dict.Add("start_point", start_point);
		dict.Add("normal_bgm", normal_bgm);
		dict.Add("boss_bgm", boss_bgm);
		return dict;
	}

	public override string getTableName() {
		return GameConstant.TABLE_LEVEL_STATS;
	}

	public string StageName { get { return _nm; } }
	/// <summary>The level's number in its area (the first battle is 5).</summary>
	public uint LevelId { get { return level_id; } }
	/// <summary>The map node (child of the building list) the level is drawn at.</summary>
	public uint NodeId { get { return node_id; } }
	/// <summary>The level clearing this one opens; 0 at the end of the chain.</summary>
	public uint UnlockLocationId { get { return unlock_location_id; } }
	public uint ParentZoneId { get { return parent_zone_id; } }
	public int CostStamina { get { return cost_stamina; } }
	public int Star2Type { get { return star2_type; } }
	public int Star2Value { get { return star2_value; } }
	public int Star3Type { get { return star3_type; } }
	public int Star3Value { get { return star3_value; } }
	public int RewardCoins { get { return reward_coins; } }
	public int RewardDiamonds { get { return reward_diamonds; } }
	public int RewardHeroPower { get { return reward_hero_power; } }
	public int RewardSocialPoints { get { return reward_social_points; } }
	public uint BossGroupId { get { return boss_group; } }
	// Gold that each gold pickup in the level's battle adds.
	public int Money { get { return money; } }

	// The battle's terrain key (BattleAssetService) and its start point; null or empty names
	// leave the battle its default terrain and music.
	public string GetTerrain() { return terrain; }
	public int GetStartPoint() { return start_point; }
	public string GetNormalBattleSound() { return normal_bgm; }
	public string GetBossBattleSound() { return boss_bgm; }

	/// <summary>The mob group of each wave before the boss wave.</summary>
	public List<uint> MobGroupIds {
		get {
			List<uint> ids = new List<uint>();
			foreach (string id in Split(mob_groups)) {
				ids.Add(Convert.ToUInt32(id));
			}
			return ids;
		}
	}

	/// <summary>The mob waves plus the boss wave when there is one.</summary>
	public int MaxBattleWaveCount {
		get { return Split(mob_groups).Length + (boss_group != 0 ? 1 : 0); }
	}

	/// <summary>Unit id to count, for the units clearing the level gives.</summary>
	public Dictionary<uint, int> GetRewardUnits() {
		return ParseCounts(unit_rewards);
	}

	/// <summary>Evolution material id to count, for the materials clearing the level gives.</summary>
	public Dictionary<uint, int> GetEvoMatReward() {
		return ParseCounts(evo_rewards);
	}

	/// <summary>The master_loot_list rows the level's enemies can drop; unknown ids are left out.</summary>
	public List<MMasterLoot> GetLootItems() {
		List<MMasterLoot> list = new List<MMasterLoot>();
		GameMetaManager meta = GameUtility.GetMetaManager();
		foreach (string id in Split(loot)) {
			MMasterLoot row = meta.GetMetaObject(Convert.ToInt64(id), GameConstant.TABLE_MASTER_LOOT_LIST) as MMasterLoot;
			if (row != null) {
				list.Add(row);
			}
		}
		return list;
	}

	private static string[] Split(string list) {
		return string.IsNullOrEmpty(list) ? new string[0] : list.Split(';');
	}

	private static Dictionary<uint, int> ParseCounts(string list) {
		Dictionary<uint, int> result = new Dictionary<uint, int>();
		foreach (string entry in Split(list)) {
			string[] pair = entry.Split(':');
			uint id = Convert.ToUInt32(pair[0]);
			int had;
			result.TryGetValue(id, out had);
			result[id] = had + (pair.Length > 1 ? Convert.ToInt32(pair[1]) : 1);
		}
		return result;
	}
}
