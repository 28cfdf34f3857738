/// <summary>
/// Step numbers of the first-time gacha ("lucky cat") experience for the analytics events
/// (AnalyticsManager.trackFirstTimeUserGachaExperience): 1 tab entered, 2 prism selected, 3 play
/// selected, 4 arm pulled, 5 reveal dismissed, 6 back to the map.
/// </summary>
public static class ENUM_USER_GACHA_EXPERIENCE
{
	public const int FIRST_PART = 4;
}
