/*
 * General persisted options: hardware acceleration mode and two notification toggles, each
 * declaring its default value.
 */
using System.ComponentModel;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IGeneralOfficeSettings")]
    public interface IGeneralOfficeSettings : ISettings
    {
        /// <summary>
        /// The declared default is Auto, even though Auto is -1 and the enum's zero value is
        /// Disabled.
        /// </summary>
        [DefaultValue(HardwareAccelerationSetting.Auto)]
        HardwareAccelerationSetting IsHardwareAccelerationEnabled { get; set; }
        [DefaultValue(true)]
        bool ReceiveNotificationForDownloadedFiles { get; set; }
        [DefaultValue(true)]
        bool ReceiveRemindersAboutUnfinishedFiles { get; set; }
    }
}
