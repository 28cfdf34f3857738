// The pages of help and tips. The value numbers the texts: HELP_CATEGORY_TITLE_0001 and
// HELP_TITLE_CAT1_TIP0001 belong to BattleRules.
public enum HelpAndTipsCategory
{
	BattleRules = 1,
	TeamManagement = 2,
	BuildAndConstruct = 3,
	Social = 4,
	CustomerSupport = 5,
	MoreTips = 6,
}
