// What a Downloader tells its owner when a file has arrived or failed.
using UnityEngine;

namespace EvbeDor
{
    public interface IDownloader
    {
        // path is where the file was written (Downloader.GetCompletePath).
        void DownloadSuccess(Downloader downloader, WWW www, string path);

        void DownloadFailed(Downloader downloader, WWW www);
    }
}
