// The afflictions a skill can cause or resist (cause_affliction_type / resist_affliction_type).
public enum Affliction_Type
{
	None = 0,
	Poison,
	Stun
}
