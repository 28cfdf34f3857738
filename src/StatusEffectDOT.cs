/*
 * Poison effect on enemies that deals part of the caster's attack each turn. Init keeps only the
 * newest DOT on the enemy, tints the enemy, shows a poison icon and computes the total damage.
 * Each UpdateCounters call whose proc check passes schedules one hit of the total divided by
 * originalTurns after a short delay, and the base countdown then ends the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatusEffectDOT : StatusEffectBase
{
    private int totalDotDamage;

	public StatusEffectDOT()
	{

	}

    public static void ApplyStatusToTypeID(MSkillSubGroup skillSubGroup, SkillBase skillBase, SkillData skillData)
    {
        SkillManager.TargetType typeID = (SkillManager.TargetType) skillSubGroup.TargetTypeId;

        switch (typeID)
        {
            case SkillManager.TargetType.enumTargetTypeAllEnemies:
                skillBase.ApplyStatusEffectToAllEnemies(skillData, skillSubGroup);
                break;

            case SkillManager.TargetType.enumTargetTypeSingleEnemy:
                // A single-target cast hits the enemy returned by GetNextProbablyAliveTarget.
                GameObject target = skillBase.BattleManager._puzzleObject.GetNextProbablyAliveTarget();
                skillBase.ApplyStatusEffectToEnemy(skillData, skillSubGroup, target.GetComponent<EnemyController>());
                break;
        }
    }

    protected override void InitValidationLists()
    {
        StatusEffectBase.listValidTargetEffectTypes = new List<SkillManager.TargetEffectType>();
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeAllElements);
    }

    public override void Init()
    {
        // Stops the base from firing the turns callback for this effect.
        blockRepeatedHeroSkillUsage = false;

        // Older DOTs on the same enemy detach, so a new poison replaces an old one instead of
        // stacking.
        StatusEffectDOT[] statuses = enemyAssignee.GetComponents<StatusEffectDOT>();
        foreach (StatusEffectDOT status in statuses)
        {
            if (status != this)
            {
                status.DetachStatusEffect();
            }
        }

        base.Init();

        enemyAssignee.TweenTintBot(new Color(1.0f, 0.5f, 0.5f), new Color(1.0f, 0.3f, 0.3f));

		AddIconOnTray(string.Empty);
		
		// A card caster uses its own attack, while a hero skill adds up every card's attack.
		// Example: 200 attack with attackPercentage 50 gives 200 × 1.5 = 300 total.
		PlayerCard player = SkillCaster.GetComponent<PlayerCard>();
		if (player != null)
		{
			totalDotDamage = player.GetActualAP();
            totalDotDamage = (int) (totalDotDamage * (1.0f + attackPercentage / 100.0f));
			return;
		}
		
		SkillHeroCastGeneric hero = SkillCaster.GetComponent<SkillHeroCastGeneric>();
		if (hero != null)
		{
            List<PlayerCard> cards = battleManager._puzzleObject.player.playerCardsList;
            foreach(PlayerCard card in cards)
            {
                totalDotDamage += card.GetActualAP();
            }

            totalDotDamage = (int)(totalDotDamage * (1.0f + attackPercentage / 100.0f));
			return;
		}
	}
	
	// Damage over time : DOT
	
	public override void UpdateCounters()
	{
		// dot damage will be applied at the beginning of the turn
		// before update counters is called
		if (IsEffectActive(true))
		{
			// The hit waits 0.7 seconds, so it lands after the countdown below has already run.
			StartCoroutine(SetDelayBeforeDOTDamage(0.7f));
			SkillCaster.AddToTargetProcList(this);
		}
		
		// calling the base will reduce the number of turnsLeft
		// and remove the status effect if turnsLeft is exhausted
		base.UpdateCounters();

		if (TurnsLeft == 0)
		{
			enemyAssignee.CancelTweenTintBot();
		}
	}
	
	IEnumerator SetDelayBeforeDOTDamage(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		DealDamage();
	}

	void DealDamage()
	{
        enemyAssignee.ResetTestDamage();
		
		// Integer division: 300 total over 3 turns deals 100 per hit, and any remainder is
		// dropped.
		Damage dmg = new Damage(totalDotDamage/this.originalTurns);
		PlayerCard player = SkillCaster.GetComponent<PlayerCard>();
		SkillHeroCastGeneric hero = SkillCaster.GetComponent<SkillHeroCastGeneric>();

		if (player != null)
		{
			dmg.Type = player.Type;
		}
		else if (hero != null)
		{
            // For hero casts, the current hero id picks the element: one hero maps to red, and the
            // others give no element.
            Hero currentHero = (Hero) System.Convert.ToInt32(QuestStatus.m_currenthID);
            switch (currentHero)
            {
                case Hero.Fred:
                    dmg.Type = Tile.TileType.kRed;
                    break;

                default:
                    dmg.Type = Tile.TileType.kEmpty;
                    break;
            }
        }
        else
        {
            dmg.Type = Tile.TileType.kEmpty;
        }

        enemyAssignee.ReceiveDamage(dmg, true, true);
        
        SkillCaster.AddToTargetProcListImmediate (this);
        battleManager._puzzleObject.ClearDeadAfterSkillCast();
	}

	// override the display in base class
	public override void AddIconOnTray(string iconName = "")
	{
		// Always uses the poison sprite, whatever name is passed in.
		base.AddIconOnTray("poison");
    }
}
