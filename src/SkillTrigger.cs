// When an enemy skill goes off.
/// <summary>
/// AttackSequence: in the enemy turn, when the enemy's turn counter runs out (its normal attack).
/// WaveStart: once, as the enemy enters the field, before the player's first move of the wave.
/// </summary>
public enum SkillTrigger
{
	AttackSequence,
	WaveStart
}
