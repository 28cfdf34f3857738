/*
 * Downloads a list of Downloader objects one at a time, or in batches of m_parallel_load, and
 * serves as each downloader's IDownloader delegate to collect completed and failed ones. Progress
 * and final completion go to an optional IMultiDownloader delegate. StartDownloading runs the
 * queue in a Task coroutine, and Invalidate kills it. resumeFailedRequest and retryFailedRequest
 * make the failed list the new queue and start again; resume keeps totals and completed entries,
 * while retry starts counting afresh. The list passed to the constructor is used directly and
 * emptied from the front as downloads start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDor
{
    [System.Serializable]
    public sealed class MultiDownloader : IDownloader
    {
        [SerializeField]
        List<Downloader> m_taskQueue;
        IMultiDownloader m_delegate;
        [SerializeField]
        bool m_idle = true;
        Task m_task;

        List<Downloader> m_failedTask;
        List<Downloader> m_completeTask;
        /// <summary>
        /// Progress total: set by the constructor and retryFailedRequest only. With 10 files and 3
        /// failures, resume keeps 10 and the complete count moves from 7 toward 10; retry clears
        /// completed and uses 3.
        /// </summary>
        int m_totalTasks;
        /// <summary>
        /// Zero runs downloads one by one; a positive value is the batch size, set with the
        /// MonoBehaviour that ParallelTasks needs.
        /// </summary>
        int m_parallel_load = 0;
        MonoBehaviour m_mono;

        MultiDownloader()
        {

        }
        public MultiDownloader(List<Downloader> p_tasks, IMultiDownloader d = null)
        {
            m_taskQueue = p_tasks;
            m_delegate = d;
            m_totalTasks = m_taskQueue.Count;
            m_task = null;
            m_parallel_load = 0;
        }

        void Awake()
        {
        }

        public void SetParallelTask(int parallel_load, MonoBehaviour mono)
        {
            m_parallel_load = parallel_load;
            m_mono = mono;
        }

        public void SetDelegate(IMultiDownloader d)
        {
            m_delegate = d;
        }

        public Task StartDownloading(bool decompress = false)
        {
            // m_task stays set after a run finishes, so further calls just return that task until
            // Invalidate, resumeFailedRequest or retryFailedRequest clears it.
            if (m_idle && m_task == null)
            {
                m_idle = false;
                m_task = Task.Create(ProcessHttpTaskQueue(decompress));
            }
            return m_task;
        }

        public void Invalidate()
        {
            if (m_task != null)
            {
                // Only the queue coroutine stops; downloads already started and the completed and
                // failed lists are left as they are.
                m_task.Kill();
            }
            m_task = null;
            m_idle = true;
        }

        public Task resumeFailedRequest(bool decompress = false)
        {
            // Returns null when nothing failed. The failed list becomes the queue and is reset, so
            // downloads that fail again are collected fresh.
            if (m_failedTask != null && m_failedTask.Count > 0)
            {
                if (m_task != null)
                {
                    m_task.Kill();
                }
                m_task = null;
                m_idle = true;

                //chage the task queue
                m_taskQueue = m_failedTask;
                m_failedTask = null;
                return StartDownloading(decompress);
            }
            return null;



        }
        public Task retryFailedRequest(bool decompress = false)
        {
            // Like resume, but completed entries are cleared and the total becomes the failed
            // count, so progress restarts at 0 of that count.
            if (m_failedTask != null && m_failedTask.Count > 0)
            {
                if (m_completeTask != null)
                {
                    m_completeTask.Clear();
                }

                if (m_task != null)
                {
                    m_task.Kill();
                }
                m_task = null;
                m_idle = true;

                //chage the task queue
                m_taskQueue = m_failedTask;
                //clear the failed list
                m_failedTask = null;
                m_totalTasks = m_taskQueue.Count;

                return StartDownloading(decompress);
            }
            return null;



        }


        public int GetFailedCount()
        {
            if (m_failedTask != null)
            {
                return m_failedTask.Count;
            }
            return 0;
        }

        IEnumerator ProcessHttpTaskQueue(bool decompress = false)
        {
            if (m_parallel_load == 0)
            {
                while (m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    // Each downloader reports back here through SetDelegate, and Invalidate is
                    // called before every start, so a downloader left over from a failed run can
                    // be started again.
                    Downloader downloader = m_taskQueue[0];
                    downloader.SetDelegate(this);
                    downloader.Invalidate();

                    yield return downloader.StartDownload(decompress).UntilDone;
                    // The downloader is removed only after it finishes, and progress is reported
                    // after each one; DownloadSuccess reports nothing in this mode.
                    m_taskQueue.RemoveAt(0);

                    if (m_delegate != null)
                    {
                        int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                        int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                        m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
                    }
                }
                m_idle = true;
                if (m_delegate != null)
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
                
            }
            else
            {
                while (m_taskQueue != null && m_taskQueue.Count > 0 && !m_idle)
                {
                    // Takes up to m_parallel_load items from the front and waits for the whole
                    // batch. With 5 items and a load of 2 the batches are 2, 2 and 1; continue
                    // skips the spare slots of the last batch.
                    ParallelTasks pTask = new ParallelTasks(m_mono);
                    for (int i = 0; i < m_parallel_load; i++)
                    {
                        if (m_taskQueue.Count == 0)
                        {
                            continue;
                        }
                        Downloader downloader = m_taskQueue[0];
                        downloader.SetDelegate(this);
                        downloader.Invalidate();

                        pTask.addTask(downloader.StartDownload(decompress));
                        m_taskQueue.RemoveAt(0);
                    }
                    pTask.Start();
                    yield return pTask.UntilDone;
                }

                // Unlike the sequential branch, m_idle is left false here.
                if (m_delegate != null)
                {
                    int failCount = m_failedTask == null ? 0 : m_failedTask.Count;
                    m_delegate.AllDownloadComplete(failCount);
                }
            }
             

            
        }


        private void AddIntoFailedList(Downloader downloader)
        {
            // Lists are created on first use, so null means no entry yet; the counting code treats
            // null as 0.
            if (m_failedTask == null)
                m_failedTask = new List<Downloader>();
            m_failedTask.Add(downloader);
        }

        private void AddIntoCompletedList(Downloader downloader)
        {
            if (m_completeTask == null)
                m_completeTask = new List<Downloader>();
            m_completeTask.Add(downloader);
        }


        #region IDownloader implementation
        public void DownloadSuccess(Downloader downloader, WWW www, string path)
        {
            if (m_delegate != null)
            {
                m_delegate.SingleDownloadSuccess(downloader, www, path);
            }

            Debug.Log("Downloading Success for file = " + downloader.GetFileName() + " At Path = " + downloader.GetCompletePath());

            AddIntoCompletedList(downloader);

            // Progress is reported here only in parallel mode, since the sequential loop reports
            // after each wait.
            if (m_delegate != null && m_parallel_load > 0)
            {
                int completeCount = m_completeTask == null ? 0 : m_completeTask.Count;
                int failedCount = m_failedTask == null ? 0 : m_failedTask.Count;
                if (m_delegate != null)
                {
                    m_delegate.DownloadProgress(completeCount, failedCount, m_totalTasks);
                }
            }
        }

        public void DownloadFailed(Downloader downloader, WWW www)
        {
            if (m_delegate != null)
            {
                m_delegate.SingleDownloadFailed(downloader, www);
            }

            Debug.Log("Downloading Failed for file = " + downloader.GetFileName() + " From url = " + downloader.GetUrl());

            // No progress is reported for a failure, so in parallel mode failed counts appear only
            // with the next success or at the end.
            AddIntoFailedList(downloader);
        }
        #endregion
    }
}
