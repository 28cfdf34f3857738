/// <summary>
/// Step numbers of the first-time quest experience that the analytics "ftue" events carry beside
/// their names (AnalyticsManager.trackFirstTimeUserQuestExperience). They follow the tutorial
/// battle (13, "tutorial_mission_succeed").
/// </summary>
public static class FirstTimeUserExperience
{
	public const int STARTER_BOT_SELECTED = 14;
	public const int FIRST_MAP_VIEW = 15;
}
