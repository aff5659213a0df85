/*
 * A typed key-value store for local app settings, with enumeration and removal of keys.
 */
namespace QuareFen.Windows;

public interface ILocalAppSettings
{
    T Get<T>(string key);
    void Set<T>(string key, T value);
    bool Contains(string key);
    void Remove(string key);
    void Clear();
    IEnumerable<string> GetKeys();
}
