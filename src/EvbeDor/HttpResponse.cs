/*
 * Holds the outcome of one HTTP call: a ResponseStatus with code, message and server time, the raw
 * body text, an encoded call_data payload, config data, and the url and post body that produced
 * it. HttpTask creates these, either directly for plain or failed calls or by JSON deserialization
 * into GameServerResponse for EvbeDor calls, and passes them to the caller's callback. The Status
 * and Message setters create the ResponseStatus on demand, so responses built without a status can
 * still be filled in. GameServerResponse adds meta file handling and decoding of call_data.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityExtensions;
using System.Text;

namespace EvbeDor
{
    public class HttpResponse
    {
        /// <summary>
        /// Public fields are filled by name when HttpTask deserializes server JSON; status_data
        /// stays null when the body has no such key, which every accessor below checks for.
        /// </summary>
        public ResponseStatus status_data;
        public string raw_data;
        public string call_data;
        public ConfigData config_data;
        private ServerType server_type;
		public string post_data;
		public string url;
		
        /// <summary>
        /// ServerType starts as GalnovoLive here, but HttpTask overwrites it after building every
        /// response it keeps.
        /// </summary>
        public HttpResponse()
        {
            ServerType = ServerType.GalnovoLive;
        }

        /// <summary>
        /// HttpTask uses this for failures and timeouts; ServerType keeps the enum default because
        /// it is not assigned.
        /// </summary>
        public HttpResponse(StatusCode errorCode, string msg)
        {
            status_data = new ResponseStatus(errorCode, msg);
        }

        public virtual string GetDecodedResponse()
        {
            return call_data; 
        }

        public virtual ConfigData GetConfigData()
        {
            return config_data;
        }

        public StatusCode Status
        {
            // Reading the status of a response that has none creates a ResponseStatus, so the
            // getter returns UNKNOWN instead of throwing and later Message reads see that object.
            get 
            {
                if (status_data == null)
                {
                    status_data = new ResponseStatus();
                }
                return status_data.status_no; 
            }
            set
            {
                if (status_data == null)
                {
                    status_data = new ResponseStatus();
                }
                status_data.status_no = value;
            }
        }

        public string Message
        {
            get
            {
                // Unlike Status, reading Message leaves status_data null and returns null.
                if (status_data == null)
                {
                    return null;
                }
                return status_data.status_message;
            }
            set
            {
                if (status_data == null)
                {
                    status_data = new ResponseStatus();
                }
                status_data.status_message = value;
            }
        }

        public string ResponseData
        {
            get
            {
                return raw_data;
            }
            set
            {
                raw_data = value;
            }
        }

		public long Time(){
			// Returns 0 when no status arrived; otherwise the double time is turned to text and
			// that text is parsed as a 64-bit integer.
			if (status_data != null) {
				return Convert.ToInt64 (status_data.time.ToString ()); 
			}
			return 0;

		}

		
        public ServerType ServerType
        {
            get
            {
                return server_type;
            }
            set
            {
                server_type = value;
            }
        }

        public bool IsSuccess()
        {
            // A response with no status counts as failed; only the exact SUCCESS code counts as
            // success.
            if (status_data != null)
            { 
                return status_data.status_no == StatusCode.SUCCESS ? true : false;
            }
            return false;
        }

        public void print()
        {
        }

    }

    /// <summary>
    /// Response type for EvbeDor calls; T is the MetaManager type built from the files_data block
    /// that may ride along with a response.
    /// </summary>
    public class GameServerResponse<T> : HttpResponse where T : MetaManager
    {

        private T data;
        public Dictionary<string, object> files_data;

        public GameServerResponse()
            : base()
        {

        }

        /// <summary>
        /// Runs only when files_data is present and no T has been built: a T made with its
        /// parameterless constructor is filled from the dictionary, given to the meta data manager
        /// and announced. Both fields are then nulled, so a second call returns false. HttpTask
        /// uses the result to decide whether to wait for MetaManager.OnMetaUpdated.
        /// </summary>
        public bool CheckMetaFiles()
        {
             Debug.Log("Checking Meta Files");
            if (files_data != null && data == null)
            {
                data = (T)Activator.CreateInstance(typeof(T));
                data.FromDict(new DictionaryExtended(files_data));
                bool result = GameLoader.Instance.MetaDataManager.UpdateData(data);
                GameLoader.Instance.MetaDataManager.InformMetaFetched();
                files_data = null;
                data = null;

                return result;
                 
            }

            return false;
        }

        /// <summary>
        /// call_data is Base64 text; its bytes go to RC4.Decrypt keyed with HttpTask.e_token, and
        /// the decrypted bytes are read as UTF-8. A null token or non-Base64 call_data makes the
        /// library calls throw.
        /// </summary>
        public override string GetDecodedResponse()
        {
            byte[] encBytes = Convert.FromBase64String(call_data);
            string encodedString = Encoding.UTF8.GetString(encBytes);
            RC4 rc4 = new RC4(HttpTask.e_token);
            byte[] decBytes = rc4.Decrypt(encBytes);
            string decodedString = Encoding.UTF8.GetString(decBytes);

            return decodedString;
        }
    }
			
}
