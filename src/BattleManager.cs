// The service that keeps the rules of the battle in progress: its data, the squad, the gems matched
// this turn, the combo bonus, heals and the squad's skills.
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

/// <summary>
/// Each match registered this turn is one combo; from the second combo on, every card's AP is raised
/// by the combo bonus: (combos - 1) x the per-combo percent (the one the combo counter shows, else
/// PuzzleConstants.perComboBonus, plus what status effects add). For example 3 combos at 25% give
/// x1.5. Burst heal gems store a heal (a third of the team's recovery per gem) that ApplyHeal gives
/// at the end of the attack. The scene objects
/// (PuzzleMain, PlayerController) are looked up when first needed after each scene load.
/// </summary>
public class BattleManager : CSingleton
{
	private PuzzleMain m_puzzle;
	private PlayerController m_player;
	private int m_combos;
	private float m_pendingHeal;

	public BattleData currentBattleData
	{
		get
		{
			GamePlayer player = GameUtility.GetGamePlayer();
			return player != null ? player.battleData : null;
		}
	}

	public PuzzleMain _puzzleObject
	{
		get
		{
			if (m_puzzle == null)
			{
				m_puzzle = FindObjectOfType(typeof(PuzzleMain)) as PuzzleMain;
			}
			return m_puzzle;
		}
	}

	public PlayerController GetPlayer()
	{
		if (m_player == null)
		{
			m_player = FindObjectOfType(typeof(PlayerController)) as PlayerController;
		}
		return m_player;
	}

	public List<PlayerCard> PlayerCardsList
	{
		get
		{
			PlayerController player = GetPlayer();
			return player != null ? player.playerCardsList : new List<PlayerCard>();
		}
	}

	/// <summary>
	/// Gives each card its active skill (charged by moves, the unit's skill_cooldown of them) and casts
	/// the leader skills of the squad's leader and of the ally's leader on their own.
	/// </summary>
	public void InitializeActiveSkills()
	{
		BattleAchievementTracker.Reset();
		PlayerController player = GetPlayer();
		if (player == null)
		{
			return;
		}
		player.BuildSquad();
		List<PlayerCard> cards = player.playerCardsList;
		BattleData data = currentBattleData;
		for (int i = 0; i < cards.Count; ++i)
		{
			MUnit meta = cards[i].unit.getMetaUnit();
			if (meta == null)
			{
				continue;
			}
			MUnitMasterSkill active = meta.GetActiveSkill();
			if (active != null)
			{
				SkillCastGeneric skill = cards[i].gameObject.AddComponent<SkillCastGeneric>();
				skill.initializeWithSkillID(active.ID);
				skill.energyToCharge = Mathf.Max(1, meta.SkillCooldown);
			}
			bool isLeader = i == 0 || (data != null && data.friendLeader != null && cards[i].unit == data.friendLeader);
			MUnitMasterSkill leader = meta.GetLeaderSkill();
			if (isLeader && leader != null)
			{
				cards[i].gameObject.AddComponent<SkillCastGeneric>().initializeWithSkillID(leader.ID, false);
			}
		}
	}

	/// <summary>
	/// Counts the gems of a burst (per colour, for the objectives), stores the heal of heal gems and
	/// tells every status effect in the battle which colours were matched. isCombo: the burst is a
	/// match made on the board, which adds a combo.
	/// </summary>
	public void RegisterMatch(List<GameObject> tiles, bool isCombo = false)
	{
		Dictionary<Tile.TileType, int> matched = new Dictionary<Tile.TileType, int>();
		BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
		int healGems = 0;
		foreach (GameObject go in tiles)
		{
			Tile t = go != null ? go.GetComponent<Tile>() : null;
			if (t == null || t.IsEmpty || t.Type == Tile.TileType.kBlocker)
			{
				continue;
			}
			int count;
			matched.TryGetValue(t.Type, out count);
			matched[t.Type] = count + 1;
			tracker.AddGemBurst(t.Type);
			if (t.Power == Tile.TilePower.kHyper)
			{
				tracker.GemBurstHyper++;
			}
			if (t.Type == Tile.TileType.kPink)
			{
				healGems++;
			}
			if (t.IsHealing)
			{
				healGems += 3;
			}
		}
		if (isCombo && matched.Count > 0)
		{
			m_combos++;
		}
		if (healGems > 0)
		{
			int recovery = 0;
			foreach (PlayerCard card in PlayerCardsList)
			{
				recovery += card.unit.GetTotalRecovery();
			}
			m_pendingHeal += recovery * healGems / 3f;
		}
		List<StatusEffectBase> effects = AllEffects();
		foreach (KeyValuePair<Tile.TileType, int> kvp in matched)
		{
			foreach (StatusEffectBase effect in effects)
			{
				if (effect != null)
				{
					effect.CheckMatchedGems(kvp);
				}
			}
		}
	}

	/// <summary>The effects on the squad, the board and the enemies of the wave.</summary>
	private List<StatusEffectBase> AllEffects()
	{
		List<StatusEffectBase> effects = new List<StatusEffectBase>();
		PlayerController player = GetPlayer();
		if (player != null)
		{
			effects.AddRange(player.GetComponents<StatusEffectBase>());
		}
		foreach (PlayerCard card in PlayerCardsList)
		{
			effects.AddRange(card.GetComponents<StatusEffectBase>());
		}
		if (_puzzleObject != null)
		{
			effects.AddRange(_puzzleObject.GetComponents<StatusEffectBase>());
			if (_puzzleObject.waveManager != null)
			{
				foreach (EnemyController enemy in _puzzleObject.waveManager.CurrentWave)
				{
					if (enemy != null)
					{
						effects.AddRange(enemy.GetComponents<StatusEffectBase>());
					}
				}
			}
		}
		return effects;
	}

	public float GetComboMultiplier()
	{
		if (m_combos <= 1)
		{
			return 1.0f;
		}
		float perCombo = PuzzleConstants.Instance.perComboBonus;
		if (_puzzleObject != null && _puzzleObject._comboCounter != null && _puzzleObject._comboCounter._perComboBonus > 0)
		{
			perCombo = _puzzleObject._comboCounter._perComboBonus;
		}
		PlayerController player = GetPlayer();
		if (player != null)
		{
			foreach (StatusEffectBase effect in player.GetComponents<StatusEffectBase>())
			{
				perCombo += effect.GetAdditionalPerComboBonus();
			}
		}
		foreach (PlayerCard card in PlayerCardsList)
		{
			foreach (StatusEffectBase effect in card.GetComponents<StatusEffectBase>())
			{
				perCombo += effect.GetAdditionalPerComboBonus();
			}
		}
		return 1.0f + (m_combos - 1) * perCombo / 100f;
	}

	public void UpdateAPDueToComboCount()
	{
		float multiplier = GetComboMultiplier();
		foreach (PlayerCard card in PlayerCardsList)
		{
			card.MultiplyAP(multiplier);
		}
	}

	/// <summary>Gives the heal stored from heal gems this turn, raised by the combo bonus when asked.</summary>
	public void ApplyHeal(bool withComboBonus)
	{
		int heal = Mathf.RoundToInt(m_pendingHeal * (withComboBonus ? GetComboMultiplier() : 1f));
		m_pendingHeal = 0f;
		if (heal > 0 && GetPlayer() != null)
		{
			GetPlayer().ApplyHeal(heal);
		}
	}

	/// <summary>The heals of heal-over-time effects at the start of a turn.</summary>
	public void UpdateHealValue(List<int> healValues)
	{
		int heal = 0;
		foreach (int value in healValues)
		{
			heal += value;
		}
		if (heal > 0 && GetPlayer() != null)
		{
			GetPlayer().ApplyHeal(heal);
		}
	}

	/// <summary>The turn's attack is over: combos, stored heal and the cards' AP start again from 0.</summary>
	public void ResetForNextTurn()
	{
		m_combos = 0;
		m_pendingHeal = 0f;
		foreach (PlayerCard card in PlayerCardsList)
		{
			card.Reset();
		}
	}

	/// <summary>The gem colour of a unit's element (no element gives kEmpty).</summary>
	public static Tile.TileType ElementToColor(MUnit.enumUnitElement element)
	{
		switch (element)
		{
			case MUnit.enumUnitElement.eRED: return Tile.TileType.kRed;
			case MUnit.enumUnitElement.eBLUE: return Tile.TileType.kBlue;
			case MUnit.enumUnitElement.eGREEN: return Tile.TileType.kGreen;
			case MUnit.enumUnitElement.ePURPLE: return Tile.TileType.kPurple;
			case MUnit.enumUnitElement.eYELLOW: return Tile.TileType.kYellow;
			default: return Tile.TileType.kEmpty;
		}
	}

	/// <summary>The unit element of a gem colour (eNoElement for heal, hyper, blocker and empty).</summary>
	public static MUnit.enumUnitElement ColorToElement(Tile.TileType type)
	{
		switch (type)
		{
			case Tile.TileType.kRed: return MUnit.enumUnitElement.eRED;
			case Tile.TileType.kBlue: return MUnit.enumUnitElement.eBLUE;
			case Tile.TileType.kGreen: return MUnit.enumUnitElement.eGREEN;
			case Tile.TileType.kPurple: return MUnit.enumUnitElement.ePURPLE;
			case Tile.TileType.kYellow: return MUnit.enumUnitElement.eYELLOW;
			default: return MUnit.enumUnitElement.eNoElement;
		}
	}
}
