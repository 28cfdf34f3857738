/// <summary>
/// Named points of the first-time tutorial. Step names TutorialService steps: Welcome is the new
/// player's first visit to the quest map, where the starter unit is chosen; UnitMixers is the
/// evolve lesson, which uses up the mixer unit (unit_id 7). QUEST_GO is the analytics node
/// (AnalyticsManager.trackTutorial) of the starter choice that sends the player to the quest:
/// nodes 0-5 are the battle lessons (TutorialNode), 6-9 the squad, level-up, evolve and gacha
/// lessons.
/// </summary>
public static class Tutorial
{
	public const int QUEST_GO = 10;

	public static class Step
	{
		public const TutorialService.TUTORIALSTEP Welcome = TutorialService.TUTORIALSTEP.START;
		public const TutorialService.TUTORIALSTEP UnitMixers = TutorialService.TUTORIALSTEP.EVOLVE;
	}
}
