/*
 * Persisted date of a module's first startup.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IModuleFirstStartupDate")]
    public interface IModuleFirstStartupDate : ISettings
    {
        DateTime Date { get; set; }
    }
}
