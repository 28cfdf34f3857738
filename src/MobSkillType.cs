/// <summary>
/// Numbers mob skills 1 to 22: shields, revive, enrage, gem conversions, nukes and healing; no
/// member is zero, so a default value matches none.
/// </summary>
public enum MobSkillType
{
	ExtraAttack = 1,
	RedShield = 2,
	BlueShield = 3,
	GreenShield = 4,
	PurpleShield = 5,
	YellowShield = 6,
	SelfRevive = 7,
	Enrage = 8,

	RandomConvertGem = 9,
	RedConvertGem = 10,
	BlueConvertGem = 11,
	GreenConvertGem = 12,
	PurpleConvertGem = 13,
	YellowConvertGem = 14,

	HealingConvertGem = 15,

	ComboShield = 16,
	RedNuke = 17,
	BlueNuke = 18,
	GreenNuke = 19,
	PurpleNuke = 20,
	YellowNuke = 21,

	Healing = 22
	
}
