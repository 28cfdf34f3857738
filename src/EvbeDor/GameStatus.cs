// Flags of the running game that services share.
namespace EvbeDor
{
    /// <summary>
    /// LoadingScene locks scene loads while one runs; ShowingPopup, RatingApp and IdleInGame tell the
    /// services what the player sees; TargetLocalizationVersion is the localization version the game
    /// wants, compared with the stored one.
    /// </summary>
    public static class GameStatus
    {
        public static bool LoadingScene = false;
        public static bool ShowingPopup = false;
        public static bool RatingApp = false;
        public static bool IdleInGame = false;
        public static int TargetLocalizationVersion = 0;
    }
}
