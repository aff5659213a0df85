/*
 * Puts current-user registry access behind interfaces: a root-key provider, a key that opens or
 * creates subkeys and gets or sets values, and an HKCU read/write service.
 */
using System;
using Microsoft.Win32;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils
{
    public interface IRegistry
    {
        public IRegistryKey CurrentUser { get; }
    }

    public interface IRegistryEditorService
    {
        bool TryWriteHKCURegistry(string subKey, string key, string value);

        T TryReadHKCURegistryValue<T>(string subKey, string key);
    }

    /// <summary>
    /// Being IDisposable, each key from OpenSubKey or CreateSubKey should be disposed by its
    /// caller.
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        public IRegistryKey OpenSubKey(string name);
        public IRegistryKey CreateSubKey(string name);
        public void SetValue(string name, object value);
        public object GetValue(string name);
    }
}
