/*
 * Downloads a localization file when the server's version is newer than the local one, then
 * unpacks it and reloads the game text. The version and file name are parsed from the URL sub
 * path, and the Downloader reports back through DownloadSuccess or DownloadFailed.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using EvbeDor;

public class TextDownloader : IDownloader
{
    public TextDownloader()
	{}

    public IEnumerator CheckAndDownloadLocalization(string baseUrl, string urlSubPath)
    {
        // Drops a four-character suffix, then reads the version after the last dot and the name
        // between the last slash and that dot. For example, "text/en.7.dat" gives version 7 and
        // name "en". A non-numeric version makes int.Parse throw.
        string pathWithoutSuffix = urlSubPath.Substring(0, urlSubPath.Length - 4);
        int version = int.Parse(pathWithoutSuffix.Substring(pathWithoutSuffix.LastIndexOf('.') + 1));
        string fileName = pathWithoutSuffix.Substring(pathWithoutSuffix.LastIndexOf('/') + 1, pathWithoutSuffix.LastIndexOf('.') - pathWithoutSuffix.LastIndexOf('/') - 1);
        string savePath = LocalPath.DLCPath;

        ResourceService resourceService = Service.Get<ResourceService>();
        if (resourceService.GetLocalAssetVersion(fileName) < version)
        {
            Downloader downloader = new Downloader(baseUrl + urlSubPath, savePath, fileName, version, this);
            yield return downloader.StartDownload(false).UntilDone;
        }

	    yield return null;
    }

	public void DownloadSuccess(Downloader downloader, WWW www, string path)
	{
		Debug.Log ("---------------------------DownloadSuccess " + path);
        // The downloaded gzip file is overwritten in place with its decompressed text before the
        // version is recorded and the text is reloaded.
        byte[] filearray = File.ReadAllBytes(path);
        string message = Ionic.Zlib.GZipStream.UncompressString(filearray);
        File.WriteAllText(path, message);
        ResourceService resourceService = EvbeDor.Service.Get<ResourceService>();
        if (resourceService != null)
        {
            Debug.Log("Saving " + downloader.GetFileName() + " " + downloader.GetTag());
            resourceService.SaveAssetVersionLocally(downloader.GetFileName(), downloader.GetTag());
        }
        Text.ReloadLocalizedTextFromDisk();
	}

	public void DownloadFailed(Downloader Downloader, WWW www)
	{
		Debug.Log ("---------------------------DownloadFailed " + www.url);
	}
}
