// What a MultiDownloader tells its owner about each file and the whole batch.
using UnityEngine;

namespace EvbeDor
{
    public interface IMultiDownloader
    {
        void SingleDownloadSuccess(Downloader downloader, WWW www, string path);

        void SingleDownloadFailed(Downloader downloader, WWW www);

        void DownloadProgress(int completeCount, int failedCount, int totalCount);

        void AllDownloadComplete(int failedCount);
    }
}
