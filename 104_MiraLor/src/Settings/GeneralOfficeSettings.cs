using System.Threading.Tasks;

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
    }
}
