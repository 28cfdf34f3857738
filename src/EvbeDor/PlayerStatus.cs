// State of the player's session.
namespace EvbeDor
{
    /// <summary>
    /// SessionInvalid is set once the server refused the session (403), so the game shows the
    /// login error and restarts only once.
    /// </summary>
    public static class PlayerStatus
    {
        public static bool SessionInvalid = false;
    }
}
