// What the player did in the current battle, counted for the star objectives (StarGrading).
using System.Collections.Generic;

/// <summary>
/// One tracker for the battle in progress: Reset when a battle is set up, ResetWaveCounters at each
/// wave start (so MovesOnLastWave ends as the moves made on the boss wave). Gem counts are gems burst
/// per colour; GemBurstLine/Blaster/Hyper count striped, bomb and hyper gems set off.
/// </summary>
public class BattleAchievementTracker
{
	private static BattleAchievementTracker s_instance;

	public static BattleAchievementTracker Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new BattleAchievementTracker();
			}
			return s_instance;
		}
	}

	public int GemBurstRed;
	public int GemBurstBlue;
	public int GemBurstGreen;
	public int GemBurstYellow;
	public int GemBurstPurple;
	public int GemBurstHeal;
	public int GemBurstLine;
	public int GemBurstBlaster;
	public int GemBurstHyper;
	public int ComboCount;
	public int MoveCount;
	public int MovesOnLastWave;
	public int UnitSkillsUsed;
	public int DamageTotalBattle;
	public int HealTotalBattle;
	public float HPRatioOnEnd;
	public bool SkillKilledBoss;
	/// <summary>Skill uses per unit (unit_stats id).</summary>
	public Dictionary<uint, int> SkillUsesByUnit = new Dictionary<uint, int>();

	public static void Reset()
	{
		s_instance = new BattleAchievementTracker();
	}

	public void ResetWaveCounters()
	{
		MovesOnLastWave = 0;
	}

	public void AddSkillUse(uint unitId)
	{
		int uses;
		SkillUsesByUnit.TryGetValue(unitId, out uses);
		SkillUsesByUnit[unitId] = uses + 1;
	}

	/// <summary>Counts one burst gem of the given colour.</summary>
	public void AddGemBurst(Tile.TileType type)
	{
		switch (type)
		{
			case Tile.TileType.kRed: GemBurstRed++; break;
			case Tile.TileType.kBlue: GemBurstBlue++; break;
			case Tile.TileType.kGreen: GemBurstGreen++; break;
			case Tile.TileType.kYellow: GemBurstYellow++; break;
			case Tile.TileType.kPurple: GemBurstPurple++; break;
			case Tile.TileType.kPink: GemBurstHeal++; break;
		}
	}
}
