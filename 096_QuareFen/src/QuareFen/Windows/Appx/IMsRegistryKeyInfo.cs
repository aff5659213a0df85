/*
 * Exposes a registry key's name and opens a named subkey, read-only or writable depending on the
 * flag.
 */
namespace QuareFen.Windows.Appx;

public interface IMsRegistryKeyInfo
{
    string Name { get; }
    MsRegistryKey GetSubKey(string subKeyName, bool writable);
}
