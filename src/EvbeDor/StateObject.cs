// The base of the player's saved objects (units, waves): its id, and its form as a JSON object.
using System.Collections.Generic;

namespace EvbeDor
{
    /// <summary>
    /// ID (_id) is the object's unique id within the player's state, kept under "ID". _ref caches
    /// the object's meta row. GetFileName names the object's kind for saving; by default the class name.
    /// </summary>
    public class StateObject
    {
        public uint _id;
        protected MBaseObject _ref;

        public uint ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public StateObject()
        {
        }

        public StateObject(DictionaryExtended info)
        {
            ID = info.Get<uint>("ID");
        }

        public virtual void FromDict(DictionaryExtended info)
        {
            ID = info.Get<uint>("ID");
        }

        public virtual Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("ID", ID);
            return dict;
        }

        public virtual string GetFileName()
        {
            return GetType().Name;
        }
    }
}
