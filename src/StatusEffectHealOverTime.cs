// A heal over time on the team: at the start of each player turn it heals a share of the team's HP.
using UnityEngine;

/// <summary>
/// Recovery is the percent of the team's maximum HP healed per turn, e.g. 10 on 2000 HP heals 200,
/// for Turn turns (with the skill's chance each turn).
/// </summary>
public class StatusEffectHealOverTime : StatusEffectBase
{
	public static void ApplyStatusToTypeID(MSkillSubGroup skillSubGroup, SkillBase skillBase, SkillData skillData)
	{
		skillBase.ApplyStatusEffectToPlayerController(skillData, skillSubGroup);
	}

	public override void Init()
	{
		base.Init();
		AddIconOnTray(string.Empty);
	}

	public int GetHealValue()
	{
		if (playerAssignee == null || !IsEffectActive(true))
		{
			return 0;
		}
		return playerAssignee.GetMaxHP() * recoveryPercentage / 100;
	}
}
