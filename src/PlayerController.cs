// The player's side of the battle: the squad's cards and the team HP they share.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The squad comes from the battle data: the formation's units, then the ally's leader. Each unit
/// takes a PlayerCard (the cards placed under this object in order, or new ones). Team HP is the sum
/// of the units' HP; enemies hit it, heal gems and heal effects fill it back up to the maximum.
/// Status effects on this object or on a card act on the whole team.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public List<PlayerCard> playerCardsList = new List<PlayerCard>();
	public StatusEffectsIconTray statusEffectsIconTray;
	public UILabel hpLabel;
	public UISlider hpBar;
	public float healEffectTime = 0.5f;

	private int m_hp;
	private int m_maxHp;
	private float m_healEffectEnd = -1f;

	void Start()
	{
		BuildSquad();
	}

	/// <summary>Gives each squad unit its card and fills the team HP; does nothing once the squad is built.</summary>
	public void BuildSquad()
	{
		if (playerCardsList.Count > 0)
		{
			return;
		}
		List<Unit> units = new List<Unit>();
		GamePlayer player = GameUtility.GetGamePlayer();
		BattleData data = player != null ? player.battleData : null;
		if (data != null)
		{
			units.AddRange(data.team1);
			if (data.friendLeader != null)
			{
				units.Add(data.friendLeader);
			}
		}
		else if (player != null)
		{
			units.AddRange(player.GetSelectedFormation());
		}
		units.RemoveAll(delegate(Unit u) { return u == null; });

		PlayerCard[] placed = GetComponentsInChildren<PlayerCard>(true);
		for (int i = 0; i < units.Count; ++i)
		{
			PlayerCard card = i < placed.Length ? placed[i] : null;
			if (card == null)
			{
				GameObject go = new GameObject("Card" + i);
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(i * 100f, 0f, 0f);
				card = go.AddComponent<PlayerCard>();
			}
			card.gameObject.SetActive(true);
			card.Init(units[i]);
			playerCardsList.Add(card);
		}
		for (int i = units.Count; i < placed.Length; ++i)
		{
			placed[i].gameObject.SetActive(false);
		}
		m_maxHp = 0;
		foreach (PlayerCard card in playerCardsList)
		{
			m_maxHp += card.unit.GetTotalHP();
		}
		m_hp = GetMaxHP();
		UpdateHPDisplay();
	}

	/// <summary>The effects on this object and on every card.</summary>
	private List<StatusEffectBase> TeamEffects()
	{
		List<StatusEffectBase> effects = new List<StatusEffectBase>(GetComponents<StatusEffectBase>());
		foreach (PlayerCard card in playerCardsList)
		{
			effects.AddRange(card.GetComponents<StatusEffectBase>());
		}
		return effects;
	}

	/// <summary>The units' HP plus what status effects add to each card (e.g. a leader skill).</summary>
	public int GetMaxHP()
	{
		int extra = 0;
		foreach (StatusEffectBase effect in TeamEffects())
		{
			foreach (PlayerCard card in playerCardsList)
			{
				extra += effect.GetExtraHP(card);
			}
		}
		return Mathf.Max(1, m_maxHp + extra);
	}

	public int GetCurrentHP()
	{
		return m_hp;
	}

	/// <summary>HP left as a share of the maximum, 0 to 1.</summary>
	public float GetHPPercentage()
	{
		return Mathf.Clamp01((float)m_hp / GetMaxHP());
	}

	/// <summary>An enemy's blow: the team's effects may lower it, then it comes off the team HP.</summary>
	public void ReceiveDamage(int amount, EnemyController dealer)
	{
		int damage = amount;
		List<StatusEffectBase> effects = TeamEffects();
		foreach (StatusEffectBase effect in effects)
		{
			damage = effect.PreProcessIncomingDamage(damage, dealer != null ? dealer.gameObject : null);
		}
		damage = Mathf.Max(0, damage);
		m_hp = Mathf.Max(0, m_hp - damage);

		Damage hit = new Damage(damage);
		hit.Type = dealer != null ? dealer._color : Tile.TileType.kEmpty;
		foreach (StatusEffectBase effect in effects)
		{
			effect.OnRegisterDamageFromMob(this, hit);
		}
		CharacterMeshController hero = FindObjectOfType(typeof(CharacterMeshController)) as CharacterMeshController;
		if (hero != null)
		{
			hero.TriggerHit();
		}
		UpdateHPDisplay();
	}

	/// <summary>Heals up to the maximum; the HP actually restored counts toward the healing objective.</summary>
	public void ApplyHeal(int amount)
	{
		if (amount <= 0 || m_hp <= 0)
		{
			return;
		}
		int healed = Mathf.Min(amount, GetMaxHP() - m_hp);
		m_hp += healed;
		BattleAchievementTracker.Instance.HealTotalBattle += healed;
		m_healEffectEnd = Time.time + healEffectTime;
		GameObject healBar = BattlePrefabsManager.Instance._particleHealBar;
		ParticleSystem particles = healBar != null ? healBar.GetComponentInChildren<ParticleSystem>() : null;
		if (particles != null)
		{
			particles.Play();
		}
		UpdateHPDisplay();
	}

	public bool IsHealEffectShowing()
	{
		return Time.time < m_healEffectEnd;
	}

	/// <summary>The continue after a defeat: full HP again.</summary>
	public void RevivePlayer()
	{
		m_hp = GetMaxHP();
		UpdateHPDisplay();
	}

	/// <summary>One move made: every card's own skill (not its leader skill) gains one charge.</summary>
	public void ChargeSkills()
	{
		foreach (PlayerCard card in playerCardsList)
		{
			foreach (SkillBase skill in card.GetComponents<SkillBase>())
			{
				if (skill.MUnitMasterSkill == null || !skill.isLeaderSkill())
				{
					skill.ChargeSkill();
				}
			}
		}
	}

	/// <summary>The player's turn begins: the team's status effects and the cards' skills count down.</summary>
	public void UpdateCounters()
	{
		foreach (StatusEffectBase effect in TeamEffects())
		{
			effect.UpdateCounters();
		}
		foreach (PlayerCard card in playerCardsList)
		{
			foreach (SkillBase skill in card.GetComponents<SkillBase>())
			{
				skill.UpdateCounters();
			}
		}
		UpdateHPDisplay();
	}

	private void UpdateHPDisplay()
	{
		if (hpLabel != null)
		{
			hpLabel.text = m_hp + "/" + GetMaxHP();
		}
		if (hpBar != null)
		{
			hpBar.sliderValue = GetHPPercentage();
		}
	}
}
