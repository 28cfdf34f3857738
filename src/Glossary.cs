// The glossary entries. The hundreds give the GlossaryCategory (101 is in Battle); the value
// numbers the texts GLOSSARY_TITLE_0101 and GLOSSARY_DESCRIPTION_0101.
public enum Glossary
{
	Gem = 101,
	Combo = 102,
	Element = 103,
	Wave = 104,
	HeroPower = 105,
	StatusEffect = 106,
	ActiveSkill = 201,
	LeaderSkill = 202,
	Rarity = 203,
	Cost = 204,
	Enhance = 205,
	Evolve = 206,
	EvolutionMaterial = 207,
	Energy = 301,
	StarGrading = 302,
	Story = 303,
	Ally = 401,
	SocialPoints = 402,
	Inbox = 403,
}
