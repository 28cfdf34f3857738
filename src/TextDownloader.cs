using System;
using System.IO;
using UnityEngine;
using System.Collections;
using EvbeDor;

public class TextDownloader : IDownloader
{
    public TextDownloader()
	{}

    /// <summary>
    /// Expects path/name.version plus a four-character suffix. For example, "loc/strings.12.dat"
    /// gives version 12 and fileName "strings". A non-numeric version makes int.Parse throw, and
    /// with no '/' the name starts at index 0.
    /// </summary>
    public IEnumerator CheckAndDownloadLocalization(string baseUrl, string urlSubPath)
    {
        string m_urlSubPath = urlSubPath.Substring(0, urlSubPath.Length - 4);
        int version = int.Parse(m_urlSubPath.Substring(m_urlSubPath.LastIndexOf('.') + 1));
        string fileName = m_urlSubPath.Substring(m_urlSubPath.LastIndexOf('/') + 1, m_urlSubPath.LastIndexOf('.') - m_urlSubPath.LastIndexOf('/') - 1);
        string savePath = LocalPath.DLCPath;

        ResourceService m_resource_service = Service.Get<ResourceService>();
        // Downloads only when the stored version is lower, so an equal or newer local copy is
        // kept.
        if (m_resource_service.GetLocalAssetVersion(fileName) < version)
        {
            Downloader downloader = new Downloader(baseUrl + urlSubPath, savePath, fileName, version, this);
            yield return downloader.StartDownload(false).UntilDone;
        }

	    yield return null;
    }

	public void DownloadSuccess(Downloader downloader, WWW www, string path)
	{
		Debug.Log ("---------------------------DownloadSuccess " + path);
        byte[] filearray = File.ReadAllBytes(path);
        string message = Ionic.Zlib.GZipStream.UncompressString(filearray);
        // The file is replaced with the decompressed text before the version is saved. A
        // decompression error throws first, so the version stays old and the next check downloads
        // again.
        File.WriteAllText(path, message);
        ResourceService m_resource_service = EvbeDor.Service.Get<ResourceService>();
        if (m_resource_service != null)
        {
            Debug.Log("Saving " + downloader.GetFileName() + " " + downloader.GetTag());
            m_resource_service.SaveAssetVersionLocally(downloader.GetFileName(), downloader.GetTag());
        }
        // Runs last so that the reload reads the plain text just written.
        Text.ReloadLocalizedTextFromDisk();
	}

	public void DownloadFailed(Downloader Downloader, WWW www)
	{
		Debug.Log ("---------------------------DownloadFailed " + www.url);
	}
}
