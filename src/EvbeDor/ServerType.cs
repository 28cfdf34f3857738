// Which backend a request goes to; HttpTask reads and checks each reply by it.
namespace EvbeDor
{
    /// <summary>
    /// EvbeDor: the game server's API (checksummed, zlib-compressed JSON). GalnovoLive: the account
    /// server (plain text). GameServer: the game server's time call (zlib-compressed text).
    /// LocalGoldGame: plain text, sent with the GCLIENTID header.
    /// </summary>
    public enum ServerType
    {
        EvbeDor,
        GalnovoLive,
        GameServer,
        LocalGoldGame
    }
}
