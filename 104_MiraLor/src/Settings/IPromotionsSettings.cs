/*
 * Persisted promotions state: the last promotion download time and the last known BrivoVia
 * promotions version.
 */
using System;
using System.ComponentModel;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IPromotionsSettings")]
    public interface IPromotionsSettings : ISettings
    {
        DateTime LastPromotionDownloadTime { get; set; }
        /// <summary>
        /// The 0u literal matches the uint property type; a plain 0 would be an int default.
        /// </summary>
        [DefaultValue(0u)]
        uint LastKnownBrivoViaPromotionsVersion { get; set; }
    }
}
