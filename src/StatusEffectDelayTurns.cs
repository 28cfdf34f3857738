/*
 * Delays enemy attacks: Init adds the sub-group's Turn value to each assigned enemy's
 * TurnsBeforeAttack, so 2 turns plus 3 gives 5, and sets the enemy's Dirty and WithScale flags. It
 * shows no icon and reports 0 to the turns callback after setup and after each countdown.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusEffectDelayTurns : StatusEffectBase
{	
	public StatusEffectDelayTurns()
	{
	
	}

    public static void ApplyStatusToTypeID(MSkillSubGroup skillSubGroup, SkillBase skillBase, SkillData skillData)
    {
        SkillManager.TargetType typeID = (SkillManager.TargetType)skillSubGroup.TargetTypeId;

        switch (typeID)
        {
            case SkillManager.TargetType.enumTargetTypeAllEnemies:
            {
                skillBase.ApplyStatusEffectToAllEnemies(skillData, skillSubGroup);
                }
                break;
        }
    }
	
	public override void Init() 
	{
		base.Init();
		
		// Holders that aren't enemies keep the parsed values but change nothing.
		if (enemyAssignee == null)
		{
			return;
		}
		enemyAssignee.TurnsBeforeAttack += skillSubGroup.Turn;
	    enemyAssignee.Dirty = true;
        enemyAssignee.WithScale = true;

        if (onTurnsCounterChange != null)
        {
            onTurnsCounterChange(0);
        }
        
        SkillCaster.AddToTargetList(this);
	}

    protected override void InitValidationLists()
    {
        StatusEffectBase.listValidTargetEffectTypes = new List<SkillManager.TargetEffectType>();
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeAllElements);
    }
	
    // disable icon
	public override void AddIconOnTray(string iconName = "") 
	{
	}

    public override void UpdateCounters()
    {
        base.UpdateCounters();

        if (onTurnsCounterChange != null)
        {
            onTurnsCounterChange(0);
        }
    }
}
