// A unit of the squad in battle: its gem colour, the attack points (AP) it gathers from burst gems,
// and its attack on the enemies.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Every gem of the card's colour that bursts sends a trail to the card; when it lands (IncrementAP)
/// the card gains a third of its attack, so a match of three gives one full attack. Gems of another
/// colour the card rallies (IsRallying) count as SecondaryAP. The combo bonus multiplies both
/// (MultiplyAP), the attack spends them, Reset drops them.
/// </summary>
public class PlayerCard : MonoBehaviour
{
	/// <summary>The AP number over a card, which jumps when it changes.</summary>
	[System.Serializable]
	public class APLabel
	{
		public UILabel label;

		public int SetValueWithJump
		{
			set
			{
				if (label == null)
				{
					return;
				}
				label.text = value > 0 ? value.ToString() : string.Empty;
				Vector3 position = label.transform.localPosition;
				Sequence jump = new Sequence();
				jump.Append(HOTween.To(label.transform, 0.1f, new TweenParms().Prop("localPosition", position + new Vector3(0f, 12f, 0f))));
				jump.Append(HOTween.To(label.transform, 0.1f, new TweenParms().Prop("localPosition", position)));
				jump.Play();
			}
		}
	}

	public delegate bool RallyCheck(Tile.TileType type);

	public Unit unit;
	public Tile.TileType _type = Tile.TileType.kEmpty;
	public APLabel _primaryAPLabel = new APLabel();
	/// <summary>Set by an effect that lets the card gather AP from another colour too.</summary>
	public RallyCheck IsRallying;
	/// <summary>The card hits every enemy with PrimaryAP instead of one enemy with all its AP.</summary>
	public bool IsAttackingAll { get; set; }

	private int m_primaryAP;
	private int m_secondaryAP;
	private int m_attacksRunning;

	public Tile.TileType Type
	{
		get { return _type; }
	}

	public int PrimaryAP
	{
		get { return m_primaryAP; }
	}

	public int SecondaryAP
	{
		get { return m_secondaryAP; }
	}

	public void Init(Unit squadUnit)
	{
		unit = squadUnit;
		MUnit meta = unit != null ? unit.getMetaUnit() : null;
		_type = meta != null ? BattleManager.ElementToColor(meta.UnitElement) : Tile.TileType.kEmpty;
		Reset();
	}

	/// <summary>The card's attack stat: what one match of three of its colour is worth.</summary>
	public int GetActualAP()
	{
		return unit != null ? unit.GetTotalAttack() : 0;
	}

	/// <summary>A trail landed. The gem is usually gone by then, but its colour is still read from it.</summary>
	public void IncrementAP(Tile t)
	{
		if ((object)t == null)
		{
			return;
		}
		int gain = Mathf.CeilToInt(GetActualAP() / 3f);
		if (t.Type == _type)
		{
			m_primaryAP += gain;
		}
		else
		{
			m_secondaryAP += gain;
		}
		_primaryAPLabel.SetValueWithJump = m_primaryAP + m_secondaryAP;
	}

	public void MultiplyAP(float multiplier)
	{
		m_primaryAP = Mathf.RoundToInt(m_primaryAP * multiplier);
		m_secondaryAP = Mathf.RoundToInt(m_secondaryAP * multiplier);
		_primaryAPLabel.SetValueWithJump = m_primaryAP + m_secondaryAP;
	}

	public void Reset()
	{
		m_primaryAP = 0;
		m_secondaryAP = 0;
		_primaryAPLabel.SetValueWithJump = 0;
	}

	public bool IsAttacking()
	{
		return m_attacksRunning > 0;
	}

	/// <summary>Where the trails of burst gems end: the card itself.</summary>
	public Vector3 GetTrailEffectEndPoint()
	{
		return transform.position;
	}

	/// <summary>
	/// After initDelay the card strikes target with damage (its element against the enemy's), then
	/// holds IsAttacking for inBetweenDelay more and drops its AP.
	/// </summary>
	public void AttackNormal(int damage, GameObject target, float inBetweenDelay, float initDelay)
	{
		EnemyController enemy = target != null ? target.GetComponent<EnemyController>() : null;
		if (enemy == null)
		{
			return;
		}
		List<EnemyController> targets = new List<EnemyController>();
		targets.Add(enemy);
		m_attacksRunning++;
		StartCoroutine(Attack(damage, targets, inBetweenDelay, initDelay));
	}

	/// <summary>Strikes every living enemy on the field with ap at once.</summary>
	public void AttackAOE(int ap, List<EnemyController> wave, Transform aoePoint)
	{
		List<EnemyController> targets = new List<EnemyController>();
		foreach (EnemyController enemy in wave)
		{
			if (enemy != null && enemy.gameObject.activeInHierarchy && enemy.IsAlive())
			{
				targets.Add(enemy);
			}
		}
		m_attacksRunning++;
		StartCoroutine(Attack(ap, targets, 0.25f, 0f));
	}

	private IEnumerator Attack(int damage, List<EnemyController> targets, float inBetweenDelay, float initDelay)
	{
		if (initDelay > 0f)
		{
			yield return new WaitForSeconds(initDelay);
		}
		foreach (EnemyController enemy in targets)
		{
			if (enemy == null)
			{
				continue;
			}
			Damage hit = new Damage(damage);
			hit.Type = _type;
			hit.Dealer = this;
			enemy.ReceiveDamage(hit, false, true);
		}
		yield return new WaitForSeconds(inBetweenDelay);
		Reset();
		m_attacksRunning--;
	}
}
