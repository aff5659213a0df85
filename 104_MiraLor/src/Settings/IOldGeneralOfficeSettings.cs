/*
 * General settings with change notification and attribute defaults.
 */
using System.ComponentModel;

namespace MiraLor.Settings
{
    public interface IOldGeneralOfficeSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The default is Auto rather than on or off.
        /// </summary>
        [DefaultValue(HardwareAccelerationSetting.Auto)]
        HardwareAccelerationSetting IsHardwareAccelerationEnabled { get; set; }

        /// <summary>
        /// Download notifications are on by default.
        /// </summary>
        [DefaultValue(true)]
        bool ReceiveNotificationForDownloadedFiles { get; set; }
    }
}
