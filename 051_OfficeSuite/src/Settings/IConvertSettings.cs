/*
 * Declares a settings contract that holds one read-write string, Languages.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace OfficeSuite.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IConvertSettings")]
    public interface IConvertSettings : ISettings
    {
        System.String Languages { get; set; }
    }
}
