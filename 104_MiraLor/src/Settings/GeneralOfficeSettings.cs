using System.Threading.Tasks;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// The general office settings of the suite's shared settings file
    /// (<see cref="OfficeSuiteConfiguration.Common"/>).
    /// </summary>
    public static class GeneralOfficeSettings
    {
        public static HardwareAccelerationSetting IsHardwareAccelerationEnabled => OfficeSuiteConfiguration.Common.ReadOnly.GeneralOfficeSettings.IsHardwareAccelerationEnabled;

        public static Task SetIsHardwareAccelerationEnabled(HardwareAccelerationSetting value)
        {
            return OfficeSuiteConfiguration.Common.OpenAsync(settings => settings.GeneralOfficeSettings.IsHardwareAccelerationEnabled = value);
        }

        /// <summary>
        /// The two notification choices are read and written through the shared settings
        /// repository (IGeneralOfficeSettings), whose changes the file menu's preferences watch.
        /// </summary>
        public static bool ReceiveNotificationForDownloadedFiles => SharedSettings.Read<IGeneralOfficeSettings>().ReceiveNotificationForDownloadedFiles;

        public static Task SetReceiveNotificationForDownloadedFiles(bool value)
        {
            SharedSettings.Write((IGeneralOfficeSettings settings) => settings.ReceiveNotificationForDownloadedFiles = value);
            return Task.CompletedTask;
        }

        public static bool ReceiveRemindersAboutUnfinishedFiles => SharedSettings.Read<IGeneralOfficeSettings>().ReceiveRemindersAboutUnfinishedFiles;

        public static Task SetReceiveRemindersAboutUnfinishedFiles(bool value)
        {
            SharedSettings.Write((IGeneralOfficeSettings settings) => settings.ReceiveRemindersAboutUnfinishedFiles = value);
            return Task.CompletedTask;
        }

        private static OfficeSuite.Settings.ISharedSettingsRepository SharedSettings => global::CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Settings.ISharedSettingsRepository>();
    }
}
