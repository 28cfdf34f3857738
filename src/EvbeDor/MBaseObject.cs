// The base of every meta table row (M* classes): its id, and its form as a JSON object.
using System.Collections.Generic;

namespace EvbeDor
{
    /// <summary>
    /// A row reads and writes its id under "_id"; a subclass reads its own keys after
    /// base.FromDict and adds them to base.ToDict(). getTableName names the table the row belongs
    /// to (GameConstant.TABLE_*), which MetaTable&lt;T&gt;(BinReader) reads.
    /// </summary>
    public class MBaseObject
    {
        public uint _id;

        public uint ID
        {
            get { return _id; }
        }

        public virtual void FromDict(DictionaryExtended info)
        {
            _id = info.Get<uint>("_id");
        }

        public virtual Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("_id", _id);
            return dict;
        }

        public virtual string getTableName()
        {
            return null;
        }
    }
}
