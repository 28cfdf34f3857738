// An enemy skill: as the enemy enters, it raises a combo shield (StatusEffectComboShield) on it.
using UnityEngine;

/// <summary>
/// skillInfo is the group's special skill entry; its NumberOfCast is the combos the player must make
/// in one turn to break through. The shield lasts until it is detached; ShieldComboStatusEffect is
/// the shield while it stands.
/// </summary>
public class SkillEnemyComboShield : SkillEnemyBase
{
	public MMobSpecialSkill skillInfo;

	public StatusEffectComboShield ShieldComboStatusEffect { get; set; }

	private SkillEnemyComboShield()
	{
		NeedToInterruptPlayer = true;
		TriggerType = SkillTrigger.WaveStart;
	}

	protected override void ApplySkill()
	{
		if (ShieldComboStatusEffect != null || skillInfo == null)
		{
			return;
		}
		StatusEffectComboShield shield = gameObject.AddComponent<StatusEffectComboShield>();
		shield.SkillCaster = this;
		shield.SkillEnemyCaster = this;
		ShieldComboStatusEffect = shield;
		shield.InitWithMobSkill(skillInfo);
	}
}
