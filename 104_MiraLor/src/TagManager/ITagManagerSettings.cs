using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.TagManager
{
    /// <summary>
    /// Wrapper interface for <see cref="IPropertyBag"/> only for Tag Manager related properties.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("ITagManagerSettings")]
    interface ITagManagerSettings : ISettings
    {
        /// <summary>
        /// Version of the tag manager data and the UTC time of its last sync.
        /// </summary>
        long TagManagerVersion { get; set; }
        DateTime LastSynchronizationUtc { get; set; }
    }
}
