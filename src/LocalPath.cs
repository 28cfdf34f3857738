/*
 * Builds folder paths for data, state, analytics, logs, banners and DLC under Unity's persistent
 * data directory, and a temp path under the temporary cache directory. Each path ends in a slash
 * so a file name can be appended directly, and none of the getters creates the folder.
 */
using UnityEngine;
public sealed class LocalPath
{
    public static string DataPath
    {
        get
        {
            return Application.persistentDataPath + "/Data/";
        }
    }

    public static string GameStatePath
    {
        get
        {
            return Application.persistentDataPath + "/State/";
        }
    }

    public static string TempPath
    {
        get
        {
            return Application.temporaryCachePath+"/Temp/";
        }
    }

    public static string AnalyticsPath
    {
        get { return Application.persistentDataPath + "/Analytics/"; }
    }

    public static string LogPath
    {
        get { return Application.persistentDataPath + "/Log/"; }
    }

    public static string BannerPath
    {
        get { return Application.persistentDataPath + "/Banner/"; }
    }

    public static string DLCPath
    {
        get { return Application.persistentDataPath + "/DLC_Data/"; }
    }
    

}
