/*
 * Settings holding LastCheckTimeUtc, with generated repository extension methods named
 * ITagManagerSettings.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.TagManager
{
    [GenerateSettingsRepositoryExtensionMethods("ITagManagerSettings")]
    public interface INewTagManagerSettings: ISettings
    {
        DateTime LastCheckTimeUtc { get; set; }
    }
}
