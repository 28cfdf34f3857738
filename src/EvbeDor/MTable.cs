// A meta table as GameMetaManager holds it: its version key and its rows by id.
using System.Collections.Generic;

namespace EvbeDor
{
    /// <summary>
    /// The JSON form of a table is { "key": version, "data": { "&lt;row id&gt;": row, ... } }. key is
    /// the version the server compares (null or empty for a table never received).
    /// </summary>
    public abstract class MTable
    {
        public string key;

        public abstract void FromDict(DictionaryExtended info);

        public abstract Dictionary<string, object> ToDict();

        public abstract MBaseObject getObject(long objId);
    }
}
