// The base of an enemy's skills: when the skill goes off (TriggerType), its order among the skills
// popped in one go (Priority) and whether the player's input waits for it (NeedToInterruptPlayer).
using UnityEngine;
using System.Collections;

/// <summary>
/// An enemy skill is a SkillBase so that the status effects it puts on (e.g. a combo shield) have a
/// caster to roll their chance from; it is never charged or tapped. A skill of the AttackSequence
/// runs in the attack of the enemy turn (SkillNormalAttack). Any other skill is one of the special
/// skills PuzzleMain pops one at a time: StartSkill applies it, waits skillTime, then asks PuzzleMain
/// for the next one.
/// </summary>
public class SkillEnemyBase : SkillBase
{
	protected EnemyController controller;
	public float skillTime = 0.5f;

	public bool NeedToInterruptPlayer { get; set; }
	public SkillTrigger TriggerType { get; set; }
	/// <summary>Lower goes first.</summary>
	public int Priority { get; set; }

	void Awake()
	{
		controller = GetComponent<EnemyController>();
	}

	public override void Update()
	{
	}

	public override void StartSkill()
	{
		if (TriggerType != SkillTrigger.AttackSequence)
		{
			StartCoroutine(RunSpecialSkill());
		}
	}

	private IEnumerator RunSpecialSkill()
	{
		if (puzzle == null)
		{
			puzzle = FindObjectOfType(typeof(PuzzleMain)) as PuzzleMain;
		}
		if (NeedToInterruptPlayer)
		{
			puzzle.PlaceInterruptState();
		}
		try
		{
			ApplySkill();
		}
		catch (System.Exception e)
		{
			// A failed skill must not hold up the enemy turn: the next skill still follows.
			Debug.LogException(e);
		}
		yield return new WaitForSeconds(skillTime);
		if (NeedToInterruptPlayer)
		{
			puzzle.LiftInterruptState();
		}
		puzzle.TransitionPopEnemySpecialSkills();
	}

	protected override void ApplySkill()
	{
	}
}
