using Microsoft.Win32;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils;

/// <summary>
/// An opened registry key; a sub key that does not exist comes back as null.
/// </summary>
public sealed class CustomRegistryKey(RegistryKey key) : IRegistryKey
{
    public IRegistryKey OpenSubKey(string name)
    {
        var subKey = key.OpenSubKey(name);
        return subKey == null ? null : new CustomRegistryKey(subKey);
    }

    public IRegistryKey CreateSubKey(string name) => new CustomRegistryKey(key.CreateSubKey(name));

    public void SetValue(string name, object value) => key.SetValue(name, value);

    public object GetValue(string name) => key.GetValue(name);

    public void Dispose() => key.Dispose();
}
