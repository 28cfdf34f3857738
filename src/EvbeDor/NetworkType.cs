// The account networks a player can bind; EvbeDorUtilities.GetNetwork names them for the account server.
namespace EvbeDor
{
    public enum NetworkType
    {
        Facebook,
        GalnovoLive
    }
}
