/*
 * Contract for typed get and set by Key, plus an enumeration of dirty key-value pairs.
 */
using QuareFen.LocalStorage;

namespace QuareFen.Configuration.LocalStorageSettings;

public interface IValueSource
{
    void SetValue<T>(Key key, T value);
    bool TryGetValue<T>(Key key, out T value);
    IKeyValueEnumerable<Key, object?> GetDirtyKeyValues();
}
