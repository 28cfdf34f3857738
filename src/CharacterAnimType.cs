// The hero animations of the puzzle screen; the number also names the hero's sound (SFX_HIRO_ANIM_n).
/// <summary>
/// The skill animations are 1 to 5, so a random pick between two of them is a Range over their values.
/// </summary>
public enum CharacterAnimType
{
	Idle = 0,
	Cute1,
	Cute2,
	Power1,
	Power2,
	Super,
	OnWin,
	OnLose,
	Continue
}
