// A heal on the team at the start of every wave: a share of the team's HP.
using UnityEngine;

/// <summary>
/// Recovery is the percent of the team's maximum HP healed as each wave begins (with the skill's
/// chance), while the effect lasts.
/// </summary>
public class StatusEffectHealOnWaveStart : StatusEffectBase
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
