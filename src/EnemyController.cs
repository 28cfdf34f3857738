// An enemy on the battle field: its HP, element, attack and turn counter, the damage it takes and
// deals, its death (with loot), revive and status tints.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Init takes the enemy's stats from its unit at its level (unit_stats, unit_xp): HP, attack,
/// defence, and its element as a gem colour (_color). TurnsBeforeAttack counts the enemy turns left
/// before it attacks; when UpdateCounters brings it to 0 the enemy queues its normal attack for this
/// enemy turn and the counter starts again from the unit's interval.
/// Damage dealt to it: amount x the element factor of element_mods (row = attacker's element, column =
/// this enemy's element: 2 strong, 0.5 weak), minus its defence, at least 1, then passed through its
/// status effects (a combo shield cuts it to 1). TestDamage adds the same amount to a prediction that
/// WillBeDead reads, so later cards pick another target.
/// </summary>
public class EnemyController : MonoBehaviour
{
	public Tile.TileType _color = Tile.TileType.kEmpty;
	public MobUnit mob;
	public bool isBoss;

	public UILabel turnLabel;
	public UISlider hpBar;
	public UIWidget tintWidget;

	public int hp;
	public int maxHp;
	public int attack;
	public int defense;

	public int TurnsBeforeAttack { get; set; }
	/// <summary>The turn label needs redrawing (WithScale: with a pop).</summary>
	public bool Dirty { get; set; }
	public bool WithScale { get; set; }

	private int m_attackInterval = 1;
	private int m_predictedDamage;
	private int m_revivesLeft;
	private bool m_attacking;
	private bool m_leaving;
	private Color m_baseTint = Color.white;
	private Tweener m_tint;
	private PuzzleMain m_puzzle;

	private PuzzleMain Puzzle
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

	/// <summary>
	/// Sets the enemy up from its wave entry; special holds its group's special skills (null for
	/// none): a combo shield becomes a SkillEnemyComboShield, a self revive one revive.
	/// </summary>
	public void Init(MobUnit mobUnit, bool boss, Dictionary<string, MMobSpecialSkill> special)
	{
		mob = mobUnit;
		isBoss = boss;
		Unit unit = new Unit(mob.unit_id);
		if (mob.level > 1)
		{
			unit.AddEXP((int)unit.GetLevelXP(mob.level - 1));
		}
		MUnit meta = unit.getMetaUnit();
		maxHp = hp = Mathf.Max(1, unit.GetTotalHP());
		attack = unit.GetTotalAttack();
		defense = unit.GetTotalDef();
		_color = BattleManager.ElementToColor(meta.UnitElement);
		m_attackInterval = meta.SkillCooldown > 0 ? meta.SkillCooldown : PuzzleConstants.Instance.defaultEnemyTurns;
		TurnsBeforeAttack = m_attackInterval;
		Dirty = true;

		gameObject.AddComponent<SkillNormalAttack>();
		if (special != null)
		{
			foreach (MMobSpecialSkill skill in special.Values)
			{
				switch ((MobSkillType)skill.MobSpecialId)
				{
					case MobSkillType.ComboShield:
						gameObject.AddComponent<SkillEnemyComboShield>().skillInfo = skill;
						break;
					case MobSkillType.SelfRevive:
						m_revivesLeft++;
						break;
				}
			}
		}
		if (tintWidget != null)
		{
			m_baseTint = tintWidget.color;
		}
		UpdateHPBar();
	}

	void Update()
	{
		if (Dirty)
		{
			if (turnLabel != null)
			{
				turnLabel.text = TurnsBeforeAttack.ToString();
				if (WithScale)
				{
					Sequence pop = new Sequence();
					Vector3 scale = turnLabel.transform.localScale;
					pop.Append(HOTween.To(turnLabel.transform, 0.15f, new TweenParms().Prop("localScale", scale * 1.5f)));
					pop.Append(HOTween.To(turnLabel.transform, 0.15f, new TweenParms().Prop("localScale", scale)));
					pop.Play();
				}
			}
			Dirty = false;
			WithScale = false;
		}
	}

	public bool IsDead()
	{
		return hp <= 0;
	}

	public bool IsAlive()
	{
		return hp > 0;
	}

	public bool WillBeDead()
	{
		return IsDead() || hp - m_predictedDamage <= 0;
	}

	public bool WillRevive()
	{
		return IsDead() && m_revivesLeft > 0;
	}

	public bool IsAttacking()
	{
		return m_attacking;
	}

	public void PerformRevive()
	{
		if (!WillRevive())
		{
			return;
		}
		m_revivesLeft--;
		hp = maxHp;
		m_predictedDamage = 0;
		TurnsBeforeAttack = m_attackInterval;
		Dirty = true;
		WithScale = true;
		UpdateHPBar();
	}

	/// <summary>The element factor of damage of gem colour type against this enemy (1 without data).</summary>
	private float ElementModifier(Tile.TileType type)
	{
		MUnit.enumUnitElement attacker = BattleManager.ColorToElement(type);
		if (attacker == MUnit.enumUnitElement.eNoElement || GameUtility.GetMetaManager() == null)
		{
			return 1f;
		}
		MElementMods mods = GameUtility.GetMetaManager().GetMetaObject((long)attacker, GameConstant.TABLE_ELEMENTS_MODS) as MElementMods;
		if (mods == null)
		{
			return 1f;
		}
		switch (BattleManager.ColorToElement(_color))
		{
			case MUnit.enumUnitElement.eRED: return mods.red;
			case MUnit.enumUnitElement.eBLUE: return mods.blue;
			case MUnit.enumUnitElement.eGREEN: return mods.green;
			case MUnit.enumUnitElement.ePURPLE: return mods.purple;
			case MUnit.enumUnitElement.eYELLOW: return mods.yellow;
			default: return 1f;
		}
	}

	private int DamageTaken(int amount, Tile.TileType type, bool test)
	{
		int damage = Mathf.Max(1, Mathf.RoundToInt(amount * ElementModifier(type)) - defense);
		foreach (StatusEffectBase effect in GetComponents<StatusEffectBase>())
		{
			damage = test ? effect.PreProcessIncomingDamageTest(damage, type) : effect.PreProcessIncomingDamage(damage, type);
		}
		return damage;
	}

	public void TestDamage(int damage, Tile.TileType type)
	{
		m_predictedDamage += DamageTaken(damage, type, true);
	}

	public void ResetTestDamage()
	{
		m_predictedDamage = 0;
	}

	/// <summary>
	/// isSkill marks damage from a skill (a boss it kills counts for the "kill the boss with a skill"
	/// objective); showHit shakes the enemy.
	/// </summary>
	public void ReceiveDamage(Damage damage, bool isSkill, bool showHit)
	{
		if (IsDead())
		{
			return;
		}
		int amount = DamageTaken(damage.Amount, damage.Type, false);
		hp = Mathf.Max(0, hp - amount);
		m_predictedDamage = Mathf.Max(0, m_predictedDamage - amount);
		BattleAchievementTracker.Instance.DamageTotalBattle += amount;

		if (damage.Dealer != null)
		{
			foreach (StatusEffectBase effect in damage.Dealer.GetComponents<StatusEffectBase>())
			{
				effect.OnRegisterDamageToMob(this, damage.Dealer, damage);
			}
		}
		foreach (StatusEffectBase effect in GetComponents<StatusEffectBase>())
		{
			effect.OnRegisterDamageToMob(this, damage.Dealer, damage);
		}

		if (IsDead() && isSkill && isBoss)
		{
			BattleAchievementTracker.Instance.SkillKilledBoss = true;
		}
		if (showHit && gameObject.activeInHierarchy)
		{
			Vector3 position = transform.localPosition;
			Sequence shake = new Sequence();
			shake.Append(HOTween.To(transform, 0.05f, new TweenParms().Prop("localPosition", position + new Vector3(8f, 0f, 0f))));
			shake.Append(HOTween.To(transform, 0.05f, new TweenParms().Prop("localPosition", position)));
			shake.Play();
		}
		UpdateHPBar();
	}

	private void UpdateHPBar()
	{
		if (hpBar != null)
		{
			hpBar.sliderValue = maxHp > 0 ? (float)hp / maxHp : 0f;
		}
	}

	/// <summary>
	/// One enemy turn: its status effects count down (poison ticks), then its turn counter; at 0 its
	/// normal attack joins this turn's attacks.
	/// </summary>
	public void UpdateCounters()
	{
		foreach (StatusEffectBase effect in GetComponents<StatusEffectBase>())
		{
			effect.UpdateCounters();
		}
		if (IsDead())
		{
			return;
		}
		TurnsBeforeAttack--;
		if (TurnsBeforeAttack <= 0)
		{
			TurnsBeforeAttack = m_attackInterval;
			if (Puzzle != null)
			{
				foreach (SkillEnemyBase skill in GetComponents<SkillEnemyBase>())
				{
					if (skill.TriggerType == SkillTrigger.AttackSequence)
					{
						Puzzle.EnemyAttackNormalSkillList.Add(skill);
					}
				}
			}
		}
		Dirty = true;
	}

	/// <summary>Hits the team for attack x factor; IsAttacking holds until the blow has landed.</summary>
	public void AttackNormal(float factor)
	{
		if (IsDead() || m_attacking)
		{
			return;
		}
		m_attacking = true;
		StartCoroutine(AttackRoutine(factor));
	}

	private IEnumerator AttackRoutine(float factor)
	{
		Vector3 position = transform.localPosition;
		HOTween.To(transform, 0.2f, new TweenParms().Prop("localPosition", position + new Vector3(0f, -30f, 0f)));
		yield return new WaitForSeconds(0.3f);
		PlayerController player = FindObjectOfType(typeof(PlayerController)) as PlayerController;
		if (player != null)
		{
			player.ReceiveDamage(Mathf.Max(1, Mathf.RoundToInt(attack * factor)), this);
		}
		HOTween.To(transform, 0.2f, new TweenParms().Prop("localPosition", position));
		yield return new WaitForSeconds(0.3f);
		m_attacking = false;
	}

	/// <summary>Brings the enemy onto the field; its wave-start skills join the skills to pop.</summary>
	public void EnemyTransitionIn()
	{
		gameObject.SetActive(true);
		if (Puzzle == null)
		{
			return;
		}
		List<SkillEnemyBase> specials = Puzzle.EnemyAttackSpecialSkillList;
		foreach (SkillEnemyBase skill in GetComponents<SkillEnemyBase>())
		{
			if (skill.TriggerType == SkillTrigger.WaveStart && !specials.Contains(skill))
			{
				int at = 0;
				while (at < specials.Count && specials[at].Priority <= skill.Priority)
				{
					at++;
				}
				specials.Insert(at, skill);
			}
		}
	}

	/// <summary>A dead enemy leaves the field and drops its loot (rolled from the level's loot list).</summary>
	public void TransitionOut()
	{
		if (m_leaving)
		{
			return;
		}
		m_leaving = true;
		DropLoot();
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero));
		StartCoroutine(Leave());
	}

	private IEnumerator Leave()
	{
		yield return new WaitForSeconds(0.35f);
		gameObject.SetActive(false);
	}

	private void DropLoot()
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		BattleData data = player != null ? player.battleData : null;
		if (mob == null || Puzzle == null || data == null || data.GetLevelStats() == null)
		{
			return;
		}
		foreach (MMasterLoot loot in data.GetLevelStats().GetLootItems())
		{
			if (loot.MobId != mob.unit_id || Random.Range(0, 100) >= loot.chance)
			{
				continue;
			}
			GameObject prefab = BattlePrefabsManager.Instance._lootPrefab;
			GameObject go = prefab != null ? Instantiate(prefab, transform.position, Quaternion.identity) as GameObject : new GameObject("Loot");
			go.transform.position = transform.position;
			BattleLoot battleLoot = go.GetComponent<BattleLoot>();
			if (battleLoot == null)
			{
				battleLoot = go.AddComponent<BattleLoot>();
			}
			battleLoot.Loot = loot;
			battleLoot.unitIdThatDropped = mob.unit_id;
			Puzzle.OnScreenLoot.Add(go);
		}
	}

	/// <summary>Pulses the enemy's tint between two colours (e.g. poisoned) until cancelled.</summary>
	public void TweenTintBot(Color from, Color to)
	{
		CancelTweenTintBot();
		if (tintWidget == null)
		{
			return;
		}
		tintWidget.color = from;
		m_tint = HOTween.To(tintWidget, 0.5f, new TweenParms().Prop("color", new PlugColor(to)).Loops(-1));
	}

	public void CancelTweenTintBot()
	{
		if (m_tint != null)
		{
			m_tint.Kill();
			m_tint = null;
		}
		if (tintWidget != null)
		{
			tintWidget.color = m_baseTint;
		}
	}
}
