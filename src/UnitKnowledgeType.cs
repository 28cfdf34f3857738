// What the player knows of a unit, for the codex. Stored as its number in the game state, so the
// values must not change. A possessed unit stays possessed.
public enum UnitKnowledgeType
{
	Undiscovered = 0,
	NoKnowledge = 1,
	Seen = 2,
	Possess = 3,
}
