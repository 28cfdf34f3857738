// The waves of enemies of the battle: loads them from the battle data and brings them on one by one.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LoadBattleData takes the waves of the current battle (an entry that stands for a whole mob or boss
/// group is replaced by the group's enemies). Without loaded waves (the first tutorial, or no player)
/// each wave is one enemy of defaultMobId. GetNextWave clears the last wave and makes the next one's
/// enemies (from enemyPrefab, or bare objects); wave ids count from 1, and the last wave of a level
/// with a boss group is the boss wave.
/// </summary>
public class WaveManager : MonoBehaviour
{
	public GameObject enemyPrefab;
	public uint defaultMobId = 101;

	private List<List<MobUnit>> m_waves = new List<List<MobUnit>>();
	private List<EnemyController> m_currentWave = new List<EnemyController>();
	private int m_currentWaveId;
	private bool m_hasBoss;
	private int m_totalWaves = 1;

	public int TotalWaves
	{
		get { return m_totalWaves; }
		set { m_totalWaves = value; }
	}

	public int CurrentWaveId
	{
		get { return m_currentWaveId; }
	}

	public List<EnemyController> CurrentWave
	{
		get { return m_currentWave; }
	}

	public void LoadBattleData()
	{
		m_waves.Clear();
		GamePlayer player = GameUtility.GetGamePlayer();
		BattleData data = player != null ? player.battleData : null;
		if (data == null)
		{
			return;
		}
		foreach (WaveData wave in data.waves)
		{
			List<MobUnit> mobs = new List<MobUnit>();
			if (wave.mobUnits != null)
			{
				foreach (MobUnit mob in wave.mobUnits)
				{
					if (mob == null)
					{
						continue;
					}
					if (mob.IsMobGroup || mob.IsBossGroup)
					{
						uint id = mob.IsBossGroup ? mob.bossGroupId : mob.mobGroupId;
						string table = mob.IsBossGroup ? GameConstant.TABLE_BOSS_GROUP : GameConstant.TABLE_MOB_GROUP;
						MMobGroup group = GameUtility.GetMetaManager().GetMetaObject(id, table) as MMobGroup;
						if (group != null)
						{
							foreach (MobUnit member in group.Mobs)
							{
								MobUnit copy = new MobUnit(member.ToDict());
								copy.SetGroup(id, table);
								mobs.Add(copy);
							}
						}
					}
					else
					{
						mobs.Add(mob);
					}
				}
			}
			m_waves.Add(mobs);
		}
		TotalWaves = m_waves.Count;
		MLevelStats level = data.GetLevelStats();
		m_hasBoss = level != null && level.BossGroupId != 0;
	}

	public bool IsLastWave()
	{
		return m_currentWaveId >= TotalWaves;
	}

	/// <summary>True when no enemy of the wave is left standing (or about to come back).</summary>
	public bool AreAllEnemiesDead()
	{
		foreach (EnemyController enemy in m_currentWave)
		{
			if (enemy != null && (enemy.IsAlive() || enemy.WillRevive()))
			{
				return false;
			}
		}
		return true;
	}

	public void GetNextWave()
	{
		ClearWave();
		m_currentWaveId++;
		List<MobUnit> mobs = m_currentWaveId <= m_waves.Count ? m_waves[m_currentWaveId - 1] : null;
		if (mobs == null || mobs.Count == 0)
		{
			mobs = new List<MobUnit>();
			MobUnit mob = new MobUnit();
			mob.unit_id = defaultMobId;
			mobs.Add(mob);
		}
		bool bossWave = m_hasBoss && m_currentWaveId == TotalWaves;
		for (int i = 0; i < mobs.Count; ++i)
		{
			GameObject go = enemyPrefab != null ? Instantiate(enemyPrefab) as GameObject : new GameObject("Enemy");
			go.name = "Enemy" + m_currentWaveId + "_" + (i + 1);
			EnemyController enemy = go.GetComponent<EnemyController>();
			if (enemy == null)
			{
				enemy = go.AddComponent<EnemyController>();
			}
			enemy.Init(mobs[i], bossWave, SpecialSkills(mobs[i]));
			m_currentWave.Add(enemy);
		}
	}

	/// <summary>The special skills of the group an enemy was taken from (null for none).</summary>
	private static Dictionary<string, MMobSpecialSkill> SpecialSkills(MobUnit mob)
	{
		if (mob.gi == 0 || GameUtility.GetMetaManager() == null)
		{
			return null;
		}
		MMobGroup group = GameUtility.GetMetaManager().GetMetaObject(mob.gi, mob.GetFileName()) as MMobGroup;
		return group != null ? group.special : null;
	}

	private void ClearWave()
	{
		foreach (EnemyController enemy in m_currentWave)
		{
			if (enemy != null)
			{
				Destroy(enemy.gameObject);
			}
		}
		m_currentWave.Clear();
	}

	/// <summary>Back to before the first wave (a restarted battle).</summary>
	public void ResetWaveManager()
	{
		ClearWave();
		m_currentWaveId = 0;
	}
}
