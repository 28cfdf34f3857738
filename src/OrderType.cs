// The orders a unit list is sorted by. The sort button steps through NEW to RECOVERY (0 to 6) and
// wraps; NATIONALITY only changes how a list item shows its level.
public enum OrderType
{
	NEW,
	LEVEL,
	HP,
	RARITY,
	COST,
	ATK,
	RECOVERY,
	NATIONALITY
}
