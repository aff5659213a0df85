/*
 * Looks up Key entries both as StorageValue and as plain object, and exposes the keys and the
 * highest version id.
 */
using System.Collections.Generic;

namespace QuareFen.LocalStorage
{
    internal interface IVersionedKeyValueLookup : IKeyValueLookup<Key, StorageValue>, IKeyValueLookup<Key, object>
    {
        IEnumerable<Key> Keys { get; }

        long HighestVersionId { get; }
    }
}
