// The numbered steps of the first-time-user tracks that are sent from outside AnalyticsManager.
namespace EvbeDor
{
    public static class AnalyticsConstants
    {
        /// <summary>
        /// Steps of the "ftue" (quest) track: entering level N comes just before that level's first
        /// tutorial event in AnalyticsManager.trackTutorial (level 1 starts at 19, level 2 at 27...).
        /// </summary>
        public static class ProgressStep
        {
            public const int QUEST_LEVEL_ONE = 18;
            public const int QUEST_LEVEL_TWO = 26;
            public const int QUEST_LEVEL_THREE = 34;
            public const int QUEST_LEVEL_FOUR = 42;
            public const int QUEST_LEVEL_FIVE = 51;
        }
    }
}
