using System;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Marks a property of a settings class as a setting kept in the local storage (as the
    /// IOrganizerWpfSettings properties beside it are), under the key that its class gives it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class SettingAttribute : Attribute
    {
    }
}
