/*
 * Turns a subkey name into the registry path string used for that subkey.
 */
namespace QuareFen.Windows.Appx;

public interface IMsRegistryKeyNameProvider
{
    string GetSubKeyPath(string subKeyName);
}
