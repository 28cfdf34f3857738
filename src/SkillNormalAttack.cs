using UnityEngine;

// Instance on Mobs
public class SkillNormalAttack : SkillEnemyBase 
{
	private SkillNormalAttack()
	{
	
	// No Interrupt during Skill
		NeedToInterruptPlayer = false;
	// Default SkillTrigger Type
		TriggerType = SkillTrigger.AttackSequence;
	}

	public override void Start () 
	{
		base.Start();
	// This will always execute last but without modding individual controller
		Priority = int.MaxValue;
	}

// Update is called once per frame
	public override void Update () 
	{
		base.Update();
	}
	
	public override void StartSkill()
	{
		// Issues the attack with a factor of 1.0 first; the base StartSkill runs only after the
		// attack call returns.
		controller.AttackNormal(1.0f);

		base.StartSkill();
	}
}
