/*
 * Local settings for the service, holding a premium-expired flag and the cached data.
 */
using System;

using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.BrivoVia
{
    [GenerateSettingsRepositoryExtensionMethods("IBrivoViaSettings")]
    internal interface IBrivoViaSettings : ISettings
    {
        bool IsPremiumExpired { get; set; }

        /// <summary>
        /// The old byte array keeps key Data, and the newer string uses Data2, so the two never
        /// overwrite each other.
        /// </summary>
        [KeyName("Data")]
        [Obsolete("This property is obsoleted, use Data")]
        byte[] ObsoleteData { get; set; }

        [KeyName("Data2")]
        string Data { get; set; }

    }
}
