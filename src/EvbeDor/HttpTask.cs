/*
 * Runs one HTTP request with stall detection, checksum checks, response parsing, error popups and
 * retries. HttpService calls StartRequest, which raises OnHttpRequestStarted and starts the
 * Request coroutine, and then waits on UntilDone, which polls m_requesting. Every outcome ends in
 * EndRequest, which clears that flag, passes the response, tag and task to the callback and raises
 * the succeed or failed event. Popup retries rerun Request with the stored url and body without
 * ending the task. The static security_salt and e_token are shared by all tasks: the salt signs
 * EvbeDor requests and checks their responses, and the token keys the decoding in
 * GameServerResponse.
 */
using UnityEngine;
using System.Collections;
using Ionic.Zlib;
using JsonFx.Json;
using System;
using System.Security.Cryptography;
using UnityExtensions;
using System.Text;
using System.Collections.Generic;

namespace EvbeDor
{
    public class HttpTask
    {
        /// <summary>
        /// Static events, so every subscriber hears about every request from every task.
        /// </summary>
        public static event GalnovoAction OnHttpRequestStarted;
        public static event GalnovoAction OnHttpRequestFailed;
        public static event GalnovoAction OnHttpRequestSucceed;

        //timeout to request
        const float MIN_TIME = 0.4f;
        /// <summary>
        /// TIMEOUT counts seconds in which download progress does not change, not total duration;
        /// MIN_TIME, also in seconds, is the shortest time a request may appear to take.
        /// </summary>
        const float TIMEOUT = 15f;
        GalnovoAction m_callback;
        string m_requestUri;
        string m_cookie;
        float m_requestTime;
        RequestType m_requestType;
        int m_tag;
        HttpResponse m_responseObj;
        ServerType m_serverType;
        bool m_forceRetry;
        bool m_showError;
        bool m_WaitMeta;
        /// <summary>
        /// True from construction until EndRequest; UntilDone waits on it, so a task that never
        /// reaches EndRequest blocks the HttpService queue.
        /// </summary>
        bool m_requesting;
        /// <summary>
        /// Stays null for GET, which also turns off the EvbeDor request checksum.
        /// </summary>
        byte[] m_postBytes;

        /// <summary>
        /// While the salt is null, EvbeDor POST urls get no checksum and no EvbeDor response can
        /// pass validation.
        /// </summary>
        public static string security_salt = null;
        public static string e_token = null;

        public HttpTask(string url, int tag, ServerType type, GalnovoAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
        {
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.GET;
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;
            m_WaitMeta = waitMetaUpdated;
        }

        public HttpTask(string url, string postData, int tag, ServerType type, GalnovoAction callback, bool retry, bool showError, bool waitMetaUpdated = false)
        {
            m_callback = callback;
            m_requestUri = url;
            m_requesting = true;
            m_requestType = RequestType.POST;
            var encoding = new UTF8Encoding();
            m_postBytes = encoding.GetBytes(postData);
            m_tag = tag;
            m_serverType = type;
            m_forceRetry = retry;
            m_showError = showError;
            m_WaitMeta = waitMetaUpdated;
        }

        public string RequestUri
        {
            get
            {
                return m_requestUri;
            }
        }

        public string Cookie
        {
            get
            {
                return m_cookie;
            }
        }

        /// <summary>
        /// Each read starts a new polling Task, so several callers can each wait on the same
        /// request.
        /// </summary>
        public Coroutine UntilDone
        {
            get
            {
                return Task.Create(Requesting()).UntilDone;
            }
        }


        public HttpResponse Response
        {
            get
            {
                return m_responseObj;
            }
        }
        public void StartRequest()
        {
            // Only the first attempt raises the started event; popup retries call Request
            // directly.
            OnHttpRequestStarted.InvokeEvent();
            Task.Create(Request(m_requestUri, m_postBytes));
        }

        IEnumerator Request(string url, byte[] postData = null)
        {
            // These headers are sent only by POST requests, because a GET is built from the url
            // alone.
            Hashtable header = new Hashtable();
            header.Add("Content-Type", "application/json");
            if (m_serverType == ServerType.LocalGoldGame)
            {
                header.Add("GCLIENTID", EvbeDorConstants.GameServerClientId);
            }
           else if (m_serverType == ServerType.EvbeDor)
            {
                if (postData != null)
                {
                    if (security_salt != null)
                    {
                        // The checksum over the post bytes is joined with "&", so the url must
                        // already carry a query string. Only the local url copy changes, so a
                        // retry does not append it twice.
                        url += "&GB_CHECKSUM=" + EvbeDorUtilities.calculateServerChecksum(postData, security_salt);
                    }
                }
            }

            WWW www = null;
            if (m_requestType == RequestType.GET)
            {
                www = new WWW(url);

            }
            else
            {
                www = new WWW(url, postData, header);
            }

            using (www)
            {
                float startTime = Time.time;
                // unChangeTime grows by each frame's deltaTime and resets whenever progress moves.
                // If progress stays at 0.3 for 15 seconds the loop stops as a timeout, even when
                // total time is much longer.
                float unChangeTime = 0;
                float previousProgress = 0f;
                float progress = 0f;

                while (!www.isDone && unChangeTime < TIMEOUT)
                {
                    progress = www.progress;
                    if (previousProgress != progress)
                    {
                        unChangeTime = 0;
                        previousProgress = progress;
                    }
                    else
                    {
                        unChangeTime += Time.deltaTime;
                    }
                    yield return null;
                }
                m_requestTime = Time.time - startTime;

                // A reply that takes 0.1 seconds waits another 0.3 seconds, so every request takes
                // at least MIN_TIME.
                if (m_requestTime < MIN_TIME)
                {
                    yield return new WaitForSeconds(MIN_TIME - m_requestTime);
                }

                // Below TIMEOUT means the WWW finished before progress stalled, whether or not it
                // reported an error.
                if (unChangeTime < TIMEOUT)
                {

                    // The cookie is kept even when the request went on to fail.
                    if (www.responseHeaders.ContainsKey("SET-COOKIE"))
                    {
                        m_cookie = www.responseHeaders["SET-COOKIE"];
                    }

                    // A response is valid when WWW reports no error. EvbeDor responses also need a
                    // salt and a GB_CHECKSUM header equal to the checksum of the raw bytes; a
                    // missing header or salt makes them invalid.
                    bool validResponse = false;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        if (m_serverType == ServerType.EvbeDor)
                        {
                            if (security_salt != null)
                            {
                                string computed = EvbeDorUtilities.calculateServerChecksum(www.bytes, security_salt);
                                if (www.responseHeaders.ContainsKey("GB_CHECKSUM"))
                                {
                                    var checksum = www.responseHeaders["GB_CHECKSUM"];
                                    validResponse = computed.Equals(checksum);
                                }
                            }
                        }
                        else
                        {
                            validResponse = true;
                        }
                    }
                    if (validResponse)
                    {
                        bool waitForCallback = false;
                        if (m_serverType == ServerType.EvbeDor)
                        {
                            // The EvbeDor body is zlib-compressed JSON. Any exception while
                            // unpacking, parsing or updating meta data replaces the response with
                            // an UNKNOWN error, but the request still ends as a success, so
                            // callbacks must check IsSuccess.
                            try
                            {
                                var uncompressed = ZlibStream.UncompressString(www.bytes);
                                GameServerResponse<GameMetaManager> response = JsonReader.Deserialize<GameServerResponse<GameMetaManager>>(uncompressed);
                                m_responseObj = response;
                                m_responseObj.ResponseData = uncompressed;

								m_responseObj.ServerType = m_serverType;
                                waitForCallback = response.CheckMetaFiles();
                            }
                            catch
                            {
                                Debug.Log("Error deserializing " + url + "response: " + www.text);
                                m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");

                            }
                        }
                        else
                        {
                            string data;

                            // GameServer bodies are zlib-compressed and other servers send plain
                            // text. These bodies carry no status block, so SUCCESS is set here.
                            if (m_serverType == ServerType.GameServer)
                            {
                                data = ZlibStream.UncompressString(www.bytes);
                            }
                            else
                            {
                                data = www.text;
                            }

                            m_responseObj = new HttpResponse();
                            m_responseObj.ResponseData = data;
                            m_responseObj.ServerType = m_serverType;
							m_responseObj.Status = StatusCode.SUCCESS;
                        }
						// The url includes any appended checksum, and post_data is read back from
						// the sent bytes as UTF-8.
						m_responseObj.url = url;
						if (postData != null) {
							m_responseObj.post_data = System.Text.Encoding.UTF8.GetString (postData);
						}


						m_responseObj.print();                      



                        // The task ends only after MetaManager.OnMetaUpdated fires, and only if
                        // the caller asked to wait and CheckMetaFiles returned true; in every
                        // other case it ends now.
                        if (m_WaitMeta && waitForCallback)
                        {
                            MetaManager.OnMetaUpdated += OnMetaUpdated;
                        }
                        else
                        {
                        		EndRequest(true);
                        }
                       
                    }
                    else
                    {
                        Debug.Log("Request Failed For URL " + url);
                        Debug.Log("Error is " + www.error);
                        // The generic failure is refined by headers: HTTP_CODE is parsed as an int
                        // and cast to StatusCode, so a Forbidden code reaches the session branch
                        // in HandleError, and STATUS becomes the message.
                        m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");
                        if (www.responseHeaders.ContainsKey("HTTP_CODE"))
                        {
                            m_responseObj.Status = (StatusCode)int.Parse(www.responseHeaders["HTTP_CODE"]);
                        }
                        
                        if (www.responseHeaders.ContainsKey("STATUS"))
                        {
                            m_responseObj.Message = www.responseHeaders["STATUS"];
                        }

                        HandleError();
                    }
                }
                else
                {
                    // The message is a small JSON text rather than the plain sentence the other
                    // failures use.
                    m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "{\"status\":\"Time out\"}");
                    HandleTimeout();
                }
            }
        }

        /// <summary>
        /// Unsubscribing after ending keeps later meta updates from ending this task again.
        /// </summary>
        void OnMetaUpdated()
        {
            EndRequest(true);
            MetaManager.OnMetaUpdated -= OnMetaUpdated;
        }

        IEnumerator Requesting()
        {
            while (m_requesting)
            {
                yield return null;
            }
        }

        void EndRequest(bool success)
        {

            // Cleared before the callback runs, so waiters on UntilDone resume on their next poll
            // whatever the callback does.
            m_requesting = false;
            m_callback.InvokeEvent(m_responseObj, m_tag, this);
            if (success)
            {
                OnHttpRequestSucceed.InvokeEvent();
            }
            else
            {
                OnHttpRequestFailed.InvokeEvent();
            }

        }

        #region Handlers
        /// <summary>
        /// A popup appears only when the caller asked for errors or retries. With retry its button
        /// reruns Request, and the task stays unfinished until an attempt succeeds; otherwise the
        /// button or no popup ends the task as failed.
        /// </summary>
        void HandleTimeout()
        {
            if (m_showError || m_forceRetry)
            {
                Service.Get<PopupService>().ShowErrorPopup(Text.Get("ERRORMSG_CONNECTIONTITLE_01"), Text.Get("ERRORMSG_CONNECTIONBODY_01"), ErrorType.OtherErrors, m_forceRetry ? Text.Get("BUTTON_RETRY") : Text.Get("BUTTON_OK"),
                (action) =>
                {
                    if (m_forceRetry)
                    {
                        Task.Create(Request(m_requestUri, m_postBytes));
                    }
                    else
                    {
                        EndRequest(false);
                    }
                }, true);
            }
            else
            {
                EndRequest(false);
            }
        }

        void HandleError()
        {
            // The branches are checked in order, so the offline popup applies only when showError
            // is set. For example, with forceRetry true, showError false, no network and status
            // UNKNOWN, the last popup branch shows a retry instead.
            if (EvbeDorUtilities.IsNetworkNotAvailable() && m_showError)
            {
				Service.Get<PopupService>().ShowErrorPopup(Text.Get("ERRORMSG_CONNECTIONTITLE_02"), Text.Get("ERRORMSG_CONNECTIONBODY_02"), ErrorType.OtherErrors, m_forceRetry ? Text.Get("BUTTON_RETRY") : Text.Get("BUTTON_OK"),
                (action) =>
					{
						if (m_forceRetry)
						{
							Task.Create(Request(m_requestUri, m_postBytes));
						}
						else
						{
							// Resets the response because headers may have changed the status or
							// message before this popup.
							m_responseObj = new HttpResponse(StatusCode.UNKNOWN, "Server not available!\nPlease try again");
							EndRequest(false);
						}
					}, true);
            }
            else if (m_responseObj.Status == StatusCode.Forbidden)
            {
                // The login popup appears only off the start scene and only while the session is
                // not yet marked invalid, so it is not shown again; in every other case the task
                // just fails.
                if (Service.Get<SceneService>().CurrentScene != Service.Get<SceneService>().StartScene && !PlayerStatus.SessionInvalid)
                {
                    Debug.Log("Error and session is not valid. show a popup");
                    Service.Get<PopupService>().ShowErrorPopup(Text.Get("ERRORMSG_LOGINTITLE_01"), Text.Get("ERRORMSG_LOGINBODY_01"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"),
						(action) =>
					{
						// The task ends before the session flag is set and the scene restarts.
						EndRequest(false);
						PlayerStatus.SessionInvalid = true;
						Service.Get<SceneService>().Restart(string.Empty);

					}, true);
                }
                else
                {
                    EndRequest(false);
                }
            }
            else if (m_forceRetry || m_showError)
            {
                string title = Text.Get("ERRORMSG_CONNECTIONTITLE_01");
                string content = Text.Get("ERRORMSG_CONNECTIONBODY_01");
                Service.Get<PopupService>().ShowErrorPopup(title, content, ErrorType.OtherErrors, m_forceRetry ? Text.Get("BUTTON_RETRY") : Text.Get("BUTTON_OK"),
                (action) =>
                {
                    if (m_forceRetry)
                    {
                        Task.Create(Request(m_requestUri, m_postBytes));
                    }
                    else
                    {
                        EndRequest(false);
                    }
                }, true);
            }
            else
            {
                EndRequest(false);
            }
        }
        #endregion
    }
}
