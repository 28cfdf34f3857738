// Fixed names of the framework: client id, local file names, the account server's log call.
namespace EvbeDor
{
    public static class EvbeDorConstants
    {
        // Sent as the GCLIENTID header of LocalGoldGame requests.
        public static string GameServerClientId
        {
            get { return BH6Constants.GameServerClientId; }
        }

        // Files under LocalPath.DataPath.
        public const string LocalizationVersionFileName = "localizationVersion";
        public const string NewDLCVersionFileName = "newDLCVersion";

        // Path under EvbeDorDomain.UrlGalnovoLiveServer.
        public const string LogDeviceUrl = "log_device";
    }
}
