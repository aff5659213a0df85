using System.Collections.Generic;

namespace QuareFen.LocalStorage
{
    /// <summary>
    /// Key value pairs that also expose their keys alone.
    /// </summary>
    public interface IKeyValueEnumerable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        IEnumerable<TKey> Keys { get; }
    }
}
