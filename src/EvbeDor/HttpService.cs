/*
 * Singleton component that sends GET and POST requests one at a time in arrival order. Each call
 * wraps the request in an HttpTask, queues it and, if no processing coroutine is active, starts
 * one. The shared m_idle flag is cleared before that coroutine starts and set again only after the
 * queue drains, so later calls just queue behind the running one. UploadFile is separate: it sends
 * a multipart form at once, outside the queue, and only logs the result.
 */
using UnityEngine;
using System.Collections;
using Ionic.Zlib;
using JsonFx.Json;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityExtensions;


namespace EvbeDor
{
    public class HttpService : CSingleton
    {
        /// <summary>
        /// The task being sent stays at the head until it finishes, so Count includes the in-flight
        /// request.
        /// </summary>
        Queue<HttpTask> m_taskQueue = new Queue<HttpTask>();

        bool m_idle = true;
        void Awake()
        {

        }

        // Add tasks to queue and start executing if service is idle
        public HttpTask GET(string url, int tag, ServerType sType, GalnovoAction callback = null, bool retry = false, bool showError = false, bool waitMeta = false)
        {
            // With no network nothing is queued and null is returned, so callers must check for
            // null; their callback will not be called.
            if (EvbeDorUtilities.IsNetworkNotAvailable())
            {
                return null;
            }

            // ProcessUrl returns the url unchanged.
            HttpTask task = new HttpTask(ProcessUrl(url), tag, sType, callback, retry, showError, waitMeta);

            m_taskQueue.Enqueue(task);
             D.Warn(m_taskQueue.Count + " server calls in the queue"); 
            // Starting a second coroutine here would send two requests at once; the idle check
            // lets the running coroutine pick up this task instead.
            if (m_idle)
            {
                m_idle = false;
                this.StartTask(ProcessHttpTaskQueue());
            }

            return task;
        }

        // Add tasks to queue and start executing if service is idle
        public HttpTask POST(string url, string postData, int tag, ServerType sType, GalnovoAction callback = null, bool retry = false, bool showError = false, bool waitMeta = false)
        {
            // Same rules as GET: no network gives null, and the post body is encoded to UTF-8
            // bytes inside the HttpTask constructor.
            if (EvbeDorUtilities.IsNetworkNotAvailable())
            {
                return null;
            }

            HttpTask task = new HttpTask(ProcessUrl(url), postData, tag, sType, callback, retry, showError, waitMeta);

            m_taskQueue.Enqueue(task);
            D.Warn(m_taskQueue.Count + " server calls in the queue");
            if (m_idle)
            {
                m_idle = false;
                this.StartTask(ProcessHttpTaskQueue());
            }

            return task;
        }
        IEnumerator ProcessHttpTaskQueue()
        {
            // The task is only peeked, so it counts as queued until UntilDone completes, which
            // happens when the task calls EndRequest. A task showing a retry popup therefore holds
            // back every later request until the user ends it, for example a third request waits
            // while the second is retried.
            while (m_taskQueue.Count > 0 && !m_idle)
            {
                HttpTask httpTask = m_taskQueue.Peek();
                httpTask.StartRequest();
                yield return httpTask.UntilDone;
                m_taskQueue.Dequeue();
            }

            // Set only after the queue is empty, so a GET or POST made during processing joins
            // this loop instead of starting its own.
            m_idle = true;

        }

        #region File Upload
        /// <summary>
        /// Every postJson entry becomes a text field and every existing file becomes a binary part
        /// named after the file, sent as application/zip. Paths that do not exist are skipped
        /// without notice.
        /// </summary>
        public void UploadFile(string url, List<string> filePaths, Dictionary<string, string> postJson)
        {
            WWWForm form = new WWWForm();

            foreach (var data in postJson)
            {
                form.AddField(data.Key, data.Value);
            }

            foreach (string filePath in filePaths)
            {
                FileInfo info = new FileInfo(filePath);
                if (info.Exists)
                {
                    var bytes = File.ReadAllBytes(filePath);
                    form.AddBinaryData(info.Name, bytes, info.Name, "application/zip");
                }
            }

            this.StartTask(UploadFileCoroutine(url, form));
        }

        IEnumerator UploadFileCoroutine(string url, WWWForm form)
        {
            // The using block disposes the WWW after it finishes; the outcome is only logged and
            // nothing is returned to the caller.
            using (WWW www = new WWW(url, form))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    D.Log("File uploaded");
                }
                else
                {
                    D.Log("File upload failed");
                }
            }
        }
        #endregion

        private string ProcessUrl(string url)
        {
            return url;
        }
    }

}
