// One quest battle: what goes in (level, squad, ally, waves of enemies) and what comes out (victory,
// coins, experience, loot, stars), which BattleCompleted credits to the player.
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// Made by GamePlayer.GetBattleForQuest(qid) with qid the level_stats id. The waves are the level's
/// mob groups in order, then its boss group. During the battle PuzzleMain adds loot (coins_gained,
/// units_gained, materials_gained) and the wave reached (curr_wave). At the end:
/// BattleCompleted - the level's coins, social points, hero power, units and materials, the diamonds
/// of a first clear, experience for the player (levelling up, energy refilled) and for each squad
/// unit, and the stars (StarGrading of the level's two objectives) recorded on the player's quest
/// rewards. Experience is BH6Constants.UNIT_EXP_GAIN per level of every enemy of the waves.
/// BattleDefeated - nothing is credited and the loot is lost.
/// </summary>
public class BattleData
{
	/// <summary>The objective of a level's second and third star (level_stats star2_type, star3_type).</summary>
	public enum STAR_OBJECTIVE
	{
		BURST_RED_GEMS = 1,
		BURST_BLUE_GEMS,
		BURST_GREEN_GEMS,
		BURST_YELLOW_GEMS,
		BURST_PURPLE_GEMS,
		BURST_HEAL_GEMS,
		BURST_RED_BLUE_GREEN_GEMS,
		BURST_PURPLE_YELLOW_GEMS,
		KILL_BOSS_WITHIN_MOVES,
		BURST_COMBO,
		WIN_WITHIN_MOVES,
		FORM_LINE_GEMS,
		FORM_BLASTER_GEMS,
		FORM_HYPER_GEMS,
		KILL_BOSS_WITH_ONLY_RED_UNITS,
		KILL_BOSS_WITH_ONLY_BLUE_UNITS,
		KILL_BOSS_WITH_ONLY_GREEN_UNITS,
		KILL_BOSS_WITH_ONLY_YELLOW_UNITS,
		KILL_BOSS_WITH_ONLY_PURPLE_UNITS,
		KILL_BOSS_WITH_X_OR_LESS_STAR_UNITS,
		KILL_BOSS_WITH_X_OR_LESS_UNITS,
		KILL_BOSS_WITHOUT_RED_UNITS,
		KILL_BOSS_WITHOUT_BLUE_UNITS,
		KILL_BOSS_WITHOUT_GREEN_UNITS,
		KILL_BOSS_WITHOUT_YELLOW_UNITS,
		KILL_BOSS_WITHOUT_PURPLE_UNITS,
		TOTAL_MORE_THAN_X_DAMAGE,
		TOTAL_MORE_THAN_X_HEALING,
		BURST_POWER_GEMS,
		WIN_WITH_X_OR_MORE_HP_LEFT,
		USE_ANY_SKILL_X_AMOUNT_OF_TIMES,
		KILL_BOSS_WITH_A_SKILL,
		DO_NOT_USE_UNIT_SKILLS
	}

	public uint qid;
	public Unit leader;
	public Unit friendLeader;
	public Unit friendSupport;
	public List<Unit> team1 = new List<Unit>();
	public List<Unit> team2 = new List<Unit>();
	public List<WaveData> waves = new List<WaveData>();

	public int curr_wave;
	public bool victory;
	public uint coins_gained;
	public int exp_gained;
	public int unit_exp_gained;
	public int social_points;
	public int stage_clear_diamond;
	public int combos_achieved;
	public int turns_taken;
	public bool playerLevelUp;
	public int prevPlayerLevel;
	public int prevPlayerEXP;
	/// <summary>Each squad unit's experience before the battle, in formation order (filled slots only).</summary>
	public List<int> prevUnitEXP = new List<int>();
	public StarGrading star_grade;
	public List<Unit> units_gained = new List<Unit>();
	public List<MEvolutionMaterial> materials_gained = new List<MEvolutionMaterial>();

	private MLevelStats m_levelStats;

	/// <summary>The battle of level qid with the player's selected formation and the chosen ally.</summary>
	public BattleData(uint questId)
	{
		qid = questId;
		GamePlayer player = GameUtility.GetGamePlayer();
		if (player != null)
		{
			foreach (Unit unit in player.GetSelectedFormation())
			{
				if (unit != null)
				{
					team1.Add(unit);
				}
			}
		}
		leader = team1.Count > 0 ? team1[0] : null;
		if (QuestStatus.m_currentaID != null)
		{
			friendLeader = QuestStatus.m_currentaID.leaderCard;
		}
		waves = BuildWaves(GetLevelStats());
	}

	public List<WaveData> waveList
	{
		get { return waves; }
	}

	public MLevelStats GetLevelStats()
	{
		if (m_levelStats == null && GameUtility.GetMetaManager() != null)
		{
			m_levelStats = GameUtility.GetMetaManager().GetMetaObject(qid, GameConstant.TABLE_LEVEL_STATS) as MLevelStats;
		}
		return m_levelStats;
	}

	/// <summary>One wave per mob group of the level, then one for its boss group.</summary>
	private static List<WaveData> BuildWaves(MLevelStats level)
	{
		List<WaveData> result = new List<WaveData>();
		if (level == null)
		{
			return result;
		}
		foreach (uint groupId in level.MobGroupIds)
		{
			result.Add(GroupWave(groupId, GameConstant.TABLE_MOB_GROUP));
		}
		if (level.BossGroupId != 0)
		{
			result.Add(GroupWave(level.BossGroupId, GameConstant.TABLE_BOSS_GROUP));
		}
		return result;
	}

	private static WaveData GroupWave(uint groupId, string table)
	{
		List<MobUnit> units = new List<MobUnit>();
		MMobGroup group = GameUtility.GetMetaManager().GetMetaObject(groupId, table) as MMobGroup;
		if (group != null)
		{
			foreach (MobUnit mob in group.Mobs)
			{
				MobUnit copy = new MobUnit(mob.ToDict());
				copy.SetGroup(groupId, table);
				units.Add(copy);
			}
		}
		return new WaveData(units);
	}

	/// <summary>Every kind of enemy the level's waves hold, once each, by unit id.</summary>
	public static Dictionary<uint, MobUnit> GetMobs(uint levelId)
	{
		Dictionary<uint, MobUnit> mobs = new Dictionary<uint, MobUnit>();
		MLevelStats level = GameUtility.GetMetaManager().GetMetaObject(levelId, GameConstant.TABLE_LEVEL_STATS) as MLevelStats;
		foreach (WaveData wave in BuildWaves(level))
		{
			foreach (MobUnit mob in wave.mobUnits)
			{
				if (!mobs.ContainsKey(mob.mobId))
				{
					mobs.Add(mob.mobId, mob);
				}
			}
		}
		return mobs;
	}

	private int EnemyExperience()
	{
		int levels = 0;
		foreach (WaveData wave in waves)
		{
			if (wave.mobUnits != null)
			{
				foreach (MobUnit mob in wave.mobUnits)
				{
					levels += mob != null ? mob.level : 0;
				}
			}
		}
		return levels * BH6Constants.UNIT_EXP_GAIN;
	}

	private void RecordSquadExperience(GamePlayer player, int gained)
	{
		prevUnitEXP.Clear();
		foreach (Unit unit in player.GetSelectedFormation())
		{
			if (unit != null)
			{
				prevUnitEXP.Add(unit.exp);
				if (gained > 0)
				{
					unit.AddEXP(gained);
				}
			}
		}
	}

	public void BattleCompleted(int combos = 0, int turns = 0)
	{
		victory = true;
		combos_achieved = combos;
		turns_taken = turns;
		GamePlayer player = GameUtility.GetGamePlayer();
		MLevelStats level = GetLevelStats();
		if (player == null || level == null)
		{
			return;
		}

		// rewards of the level
		coins_gained += (uint)Mathf.Max(0, level.RewardCoins);
		player.AddCoins(coins_gained);
		social_points = level.RewardSocialPoints;
		player.AddSocialCurrency(social_points);
		if (level.RewardHeroPower > 0)
		{
			player.AddHeroPower(level.RewardHeroPower);
		}
		QuestReward reward = player.GetReward(level.ID);
		stage_clear_diamond = reward == null ? level.RewardDiamonds : 0;
		if (stage_clear_diamond > 0)
		{
			player.AddPremiumCurrency(stage_clear_diamond);
		}
		foreach (KeyValuePair<uint, int> kvp in level.GetRewardUnits())
		{
			for (int i = 0; i < kvp.Value; ++i)
			{
				units_gained.Add(new Unit(kvp.Key));
			}
		}
		foreach (KeyValuePair<uint, int> kvp in level.GetEvoMatReward())
		{
			MEvolutionMaterial material = GameUtility.GetMetaManager().GetMetaObject(kvp.Key, GameConstant.TABLE_EVO_MATERIAL_LIST) as MEvolutionMaterial;
			for (int i = 0; material != null && i < kvp.Value; ++i)
			{
				materials_gained.Add(material);
			}
		}
		for (int i = 0; i < units_gained.Count; ++i)
		{
			bool firstOfItsKind = player.GetPlayerUnitKnowledge(units_gained[i].unit_id) != UnitKnowledgeType.Possess;
			units_gained[i] = player.AddUnit(units_gained[i].unit_id);
			units_gained[i].isNew = firstOfItsKind;
		}
		foreach (MEvolutionMaterial material in materials_gained)
		{
			player.AddEvolutionItem(material.ID, 1);
		}

		// experience
		exp_gained = unit_exp_gained = EnemyExperience();
		prevPlayerLevel = player.level;
		prevPlayerEXP = player.exp;
		player.exp += exp_gained;
		MPlayerLevel meta = player.getMetaPlayerLevel(player.level);
		while (meta != null && meta.xp_to_next_level > 0 && player.exp >= meta.xp_to_next_level && player.level < BH6Constants.PLAYER_MAX_LEVEL)
		{
			player.exp -= meta.xp_to_next_level;
			player.level++;
			playerLevelUp = true;
			meta = player.getMetaPlayerLevel(player.level);
		}
		if (playerLevelUp)
		{
			player.RefillEnergyToMax();
		}
		RecordSquadExperience(player, unit_exp_gained);

		// stars
		star_grade = new StarGrading(level);
		star_grade.InitData((STAR_OBJECTIVE)level.Star2Type, level.Star2Value, (STAR_OBJECTIVE)level.Star3Type, level.Star3Value);
		if (reward == null)
		{
			reward = new QuestReward();
		}
		reward.cond1 = true;
		reward.cond2 |= star_grade.STAR_TWO;
		reward.cond3 |= star_grade.STAR_THREE;
		player.rewards[level.ID] = reward;
		player.IsDirty = true;
	}

	public void BattleDefeated()
	{
		victory = false;
		coins_gained = 0;
		units_gained.Clear();
		materials_gained.Clear();
		GamePlayer player = GameUtility.GetGamePlayer();
		if (player != null)
		{
			RecordSquadExperience(player, 0);
		}
	}

	/// <summary>The end of an event battle: a win is credited and shows the results, a loss credits nothing.</summary>
	public void EventCompleted(bool didWon, GameObject hud)
	{
		if (didWon)
		{
			BattleCompleted();
			Service.Get<PopupService>().ShowBattleEnd(hud);
		}
		else
		{
			BattleDefeated();
		}
	}

	/// <summary>The first (tutorial) battle: only its counts are kept; it gives no rewards.</summary>
	public void TutorialBattleCompleted(int combos, int turns)
	{
		victory = true;
		combos_achieved = combos;
		turns_taken = turns;
	}
}
