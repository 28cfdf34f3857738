// Downloads one URL into a local file and reports to its IDownloader.
using System.Collections;
using System.IO;
using UnityEngine;

namespace EvbeDor
{
    /// <summary>
    /// StartDownload fetches the URL with WWW and writes the bytes to path + fileName (LZMA-unpacked
    /// first when decompress is set), then calls DownloadSuccess; on an error nothing is written and
    /// DownloadFailed is called. tag travels with the download (e.g. the file's version).
    /// Invalidate stops a download in progress.
    /// </summary>
    public class Downloader
    {
        private string m_url;
        private string m_path;
        private string m_fileName;
        private int m_tag;
        private IDownloader m_delegate;
        private Task m_task;

        public Downloader(string url, string path, string fileName, int tag, IDownloader d = null)
        {
            m_url = url;
            m_path = path;
            m_fileName = fileName;
            m_tag = tag;
            m_delegate = d;
        }

        public void SetDelegate(IDownloader d)
        {
            m_delegate = d;
        }

        public string GetUrl()
        {
            return m_url;
        }

        public string GetFileName()
        {
            return m_fileName;
        }

        public string GetCompletePath()
        {
            return Path.Combine(m_path, m_fileName);
        }

        public int GetTag()
        {
            return m_tag;
        }

        public void Invalidate()
        {
            if (m_task != null)
            {
                m_task.Kill();
            }
            m_task = null;
        }

        public Task StartDownload(bool decompress)
        {
            Invalidate();
            m_task = Task.Create(Download(decompress));
            return m_task;
        }

        IEnumerator Download(bool decompress)
        {
            using (WWW www = new WWW(m_url))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    string path = GetCompletePath();
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    byte[] bytes = www.bytes;
                    if (decompress)
                    {
                        bytes = SevenZip.Compression.LZMA.SevenZipHelper.Decompress(bytes);
                    }
                    File.WriteAllBytes(path, bytes);
                    if (m_delegate != null)
                    {
                        m_delegate.DownloadSuccess(this, www, path);
                    }
                }
                else if (m_delegate != null)
                {
                    m_delegate.DownloadFailed(this, www);
                }
            }
        }
    }
}
