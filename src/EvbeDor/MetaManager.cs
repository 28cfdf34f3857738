// The base of the game's meta data manager (GameMetaManager): tables by name, loaded from disk and updated from the server.
using System;
using System.Collections.Generic;

namespace EvbeDor
{
    /// <summary>
    /// OnMetaUpdated is raised (InformMetaUpdated) when tables received from the server are saved;
    /// an HttpTask waiting for meta ends then. OnMetaFetched is raised (InformMetaFetched) as soon as
    /// a server reply carried tables.
    /// </summary>
    public abstract class MetaManager
    {
        public static event Action OnMetaUpdated;
        public static event Action OnMetaFetched;

        public abstract bool UpdateData(MetaManager manager);

        public abstract void LoadFromDisk();

        public abstract void FromDict(DictionaryExtended info);

        /// <summary>
        /// Table name to the version key held locally.
        /// </summary>
        public abstract Dictionary<string, string> GetLocalMetaHash();

        public abstract MBaseObject GetMetaObject(long objId, string tableName);

        protected void InformMetaUpdated()
        {
            Action handler = OnMetaUpdated;
            if (handler != null)
            {
                handler();
            }
        }

        public void InformMetaFetched()
        {
            Action handler = OnMetaFetched;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
