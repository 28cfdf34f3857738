// The orders the friend list is sorted by; the sort button steps through them in this order and wraps.
public enum SocialPlayerOrderType
{
	LAST_LOGIN,
	ELEMENT,
	RARITY,
	HP,
	ATK,
	RECOVERY
}
