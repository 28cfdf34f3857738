// The hero power: the hero's skill, cast from its confirmation popup, whose effects SkillManager
// follows (one hero skill at a time).
using UnityEngine;

/// <summary>
/// It has no card, so it skips the unit portrait animation: the hero plays his Super animation and
/// the sub skills apply at once (SkillCastGeneric's auto-cast path).
/// </summary>
public class SkillHeroCastGeneric : SkillCastGeneric
{
	public override void StartSkill()
	{
		isAutoCasted = true;
		base.StartSkill();
		if (animator != null)
		{
			animator.StartAnimation(CharacterAnimType.Super);
		}
	}
}
