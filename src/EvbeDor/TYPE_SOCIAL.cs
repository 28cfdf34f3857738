// The social network of a game account, sent to the game server as a byte.
namespace EvbeDor
{
    public enum TYPE_SOCIAL : byte
    {
        NONE = 0,
        FACEBOOK = 1
    }
}
