/// <summary>
/// Tutorial marks that screens compare against. NONE is GamePlayer.tutorialStep before the first
/// tutorial battle (no TutorialNode bit set). DISPLAY_UNIT is the last TutorialService step in
/// which unit screens still hide the lock toggle: the squad lesson, whose units must stay as the
/// lesson hands them over.
/// </summary>
public static class TutorialStep
{
	public const int NONE = 0;
	public const TutorialService.TUTORIALSTEP DISPLAY_UNIT = TutorialService.TUTORIALSTEP.SQUADSETUP;
}
