// The game's log: every line goes to the engine console and is kept for the log file under LocalPath.LogPath.
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Log, Warn and Error print through Debug and keep the line in memory; SaveLog appends the kept
/// lines to LocalPath.LogPath + LOG_FILE_NAME. Passing save = false prints the line only.
/// </summary>
public static class D
{
    public const string LOG_FILE_NAME = "log.txt";
    // Kept lines are written out on their own once this many characters are waiting.
    const int MAX_BUFFERED = 64 * 1024;

    static readonly StringBuilder s_buffer = new StringBuilder();

    public static void Log(object message, bool save = true)
    {
        Debug.Log(message);
        Keep("LOG", message, save);
    }

    public static void Warn(object message, bool save = true)
    {
        Debug.LogWarning(message);
        Keep("WARN", message, save);
    }

    public static void Error(object message, bool save = true)
    {
        Debug.LogError(message);
        Keep("ERROR", message, save);
    }

    public static void SaveLog()
    {
        string text;
        lock (s_buffer)
        {
            if (s_buffer.Length == 0)
            {
                return;
            }
            text = s_buffer.ToString();
            s_buffer.Length = 0;
        }
        Directory.CreateDirectory(LocalPath.LogPath);
        File.AppendAllText(LocalPath.LogPath + LOG_FILE_NAME, text);
    }

    static void Keep(string level, object message, bool save)
    {
        if (!save)
        {
            return;
        }
        bool full;
        lock (s_buffer)
        {
            s_buffer.Append(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ').Append(level).Append(' ');
            s_buffer.Append(message).Append('\n');
            full = s_buffer.Length >= MAX_BUFFERED;
        }
        if (full)
        {
            SaveLog();
        }
    }
}
