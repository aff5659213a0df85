/*
 * A disposable registry key that opens or creates subkeys by name and sets or gets values typed as
 * object.
 */
using System;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IRegistryKey : IDisposable
    {
        IRegistryKey OpenSubKey(string name);

        IRegistryKey CreateSubKey(string name);

        void SetValue(string name, object value);

        object GetValue(string name);
    }
}
