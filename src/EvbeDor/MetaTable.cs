// A meta table of rows of one M* type, keyed by row id as a string.
using System.Collections.Generic;

namespace EvbeDor
{
    /// <summary>
    /// data maps the row id ("1", "2", ...) to the row. FromDict replaces key and all rows; a
    /// missing "data" leaves the table empty. getObject(5) is data["5"], or null.
    /// </summary>
    public class MetaTable<T> : MTable where T : MBaseObject, new()
    {
        public Dictionary<string, T> data = new Dictionary<string, T>();

        public MetaTable()
        {
        }

        /// <summary>
        /// Loads the table that T names (getTableName) from the local data files.
        /// </summary>
        public MetaTable(BinReader reader)
        {
            FromDict(reader.Read(new T().getTableName()));
        }

        public List<T> Rows
        {
            get { return new List<T>(data.Values); }
        }

        public override void FromDict(DictionaryExtended info)
        {
            key = info.Get<string>("key");
            data = new Dictionary<string, T>();
            Dictionary<string, object> rows = info.Get<Dictionary<string, object>>("data");
            if (rows == null)
            {
                return;
            }
            DictionaryExtended rowsInfo = new DictionaryExtended(rows);
            foreach (string id in rows.Keys)
            {
                T row = new T();
                row.FromDict(new DictionaryExtended(rowsInfo.Get<Dictionary<string, object>>(id)));
                data[id] = row;
            }
        }

        public override Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> rows = new Dictionary<string, object>();
            foreach (KeyValuePair<string, T> row in data)
            {
                rows.Add(row.Key, row.Value.ToDict());
            }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("key", key);
            dict.Add("data", rows);
            return dict;
        }

        public override MBaseObject getObject(long objId)
        {
            T row;
            data.TryGetValue(objId.ToString(), out row);
            return row;
        }
    }
}
