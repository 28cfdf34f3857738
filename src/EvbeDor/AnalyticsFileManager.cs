// Keeps the tracked analytics events in files under LocalPath.AnalyticsPath, where they wait for upload.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EvbeDor.Analytics
{
    /// <summary>
    /// Each run of the game writes its own file ("events_" + the run's start time + ".json"); each
    /// event is one line of JSON appended at once: event, time, player_key and the event's values.
    /// The files of earlier runs stay until they are uploaded.
    /// </summary>
    public class AnalyticsFileManager : MonoBehaviour
    {
        private static AnalyticsFileManager s_instance;
        private static string s_fileName;

        private static string FilePath
        {
            get
            {
                if (s_fileName == null)
                {
                    s_fileName = "events_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ".json";
                }
                return LocalPath.AnalyticsPath + s_fileName;
            }
        }

        public static void MakeAlive()
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(AnalyticsFileManager)) as AnalyticsFileManager;
                if (s_instance == null)
                {
                    s_instance = new GameObject("AnalyticsFileManager").AddComponent<AnalyticsFileManager>();
                }
            }
        }

        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        public static void Write(string eventName, Dictionary<string, object> values)
        {
            Dictionary<string, object> line = new Dictionary<string, object>();
            line.Add("event", eventName);
            line.Add("time", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            line.Add("player_key", UtilityBinding.getPlayerKey());
            foreach (KeyValuePair<string, object> value in values)
            {
                line[value.Key] = value.Value;
            }
            Directory.CreateDirectory(LocalPath.AnalyticsPath);
            File.AppendAllText(FilePath, JsonFx.Json.JsonWriter.Serialize(line) + "\n");
        }
    }
}
