// Reads a meta table from the local data files (base64 of gzip of JSON, as GameMetaManager saves them).
using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDor
{
    /// <summary>
    /// Read(name) gives the table saved under LocalPath.DataPath + name; an empty one when the
    /// file is missing or empty.
    /// </summary>
    public class BinReader : CSingleton
    {
        public DictionaryExtended Read(string tableName)
        {
            Dictionary<string, object> table = null;
            string path = string.IsNullOrEmpty(tableName) ? null : LocalPath.DataPath + tableName;
            if (path != null && File.Exists(path))
            {
                string fileData = File.ReadAllText(path).Trim();
                if (fileData.Length > 0)
                {
                    string json = Ionic.Zlib.GZipStream.UncompressString(Convert.FromBase64String(fileData));
                    table = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json);
                }
            }
            return new DictionaryExtended(table);
        }
    }
}
