/*
 * Keeps a two-way map between keys and numeric ids, and tracks the largest id added so far.
 * Lookups work in either direction. Add fills both dictionaries together, so each id maps to one
 * key and back. The class takes no locks itself; SyncRoot is an object that callers can lock on.
 */
using System;
using System.Collections.Generic;
namespace QuareFen.LocalStorage
{
    internal sealed class KeyIdCache
    {
        private readonly Dictionary<Key, long> keyToId = new();
        private readonly Dictionary<long, Key> idToKey = new();
        
        private long highestId;

        public object SyncRoot { get; } = new();

        public bool TryGet(Key key, out long id)
        {
            return keyToId.TryGetValue(key, out id);
        }
        
        public bool TryGet(long id, out Key key)
        {
            if (idToKey.TryGetValue(id, out key))
            {
                return true;
            }

            return false;
        }

        public long HighestId => highestId;
        
        /// <summary>
        /// An id that is already present is ignored. highestId only grows: adding ids 7 and then 3
        /// leaves it at 7.
        /// </summary>
        public void Add(long id, Key key)
        {
            if (!idToKey.ContainsKey(id))
            {
                highestId = Math.Max(highestId, id);
                
                keyToId.Add(key, id);
                idToKey.Add(id, key);
            }
        }
    }
}
