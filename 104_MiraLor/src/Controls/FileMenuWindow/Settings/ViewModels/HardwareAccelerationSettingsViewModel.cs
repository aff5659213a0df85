/*
 * Exposes the hardware acceleration preference as a bool toggle. It reads the stored setting on
 * construction, and when the value changes it writes Enabled or Disabled back and reinitializes
 * acceleration. When the stored setting is Auto, the initial state comes from automatic detection,
 * and the first later switch to Disabled sends a telemetry event with the video card name and
 * driver version.
 */
using MiraLor.Settings;
using MiraLor.Utils;
using Prism.Mvvm;
using System.Collections.Generic;
using QuareFen.Telemetry;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class HardwareAccelerationSettingsViewModel : BindableBase
{
    /// <summary>
    /// Static, so all instances share it; building any instance while the setting is Auto clears
    /// it, which allows one telemetry event before it is set again.
    /// </summary>
    private static bool isReportedToSentry = true;
    private bool isEnabled = true;

    public HardwareAccelerationSettingsViewModel()
    {
        HardwareAccelerationSetting hardwareAccelerationSetting = GeneralOfficeSettings.IsHardwareAccelerationEnabled;
        if (hardwareAccelerationSetting == HardwareAccelerationSetting.Auto)
        {
            isReportedToSentry = false;
            isEnabled = !HWAccelerationUtils.DetectAutoDisableAcceleration();
        }
        else
        {
            isEnabled = hardwareAccelerationSetting == HardwareAccelerationSetting.Enabled;
        }
    }

    public bool IsHardwareAccelerationEnabled
    {
        get => isEnabled;
        set
        {
            if (value != isEnabled)
            {
                isEnabled = value;
                // Wait blocks until the setting is saved, so ApplyHardwareAcceleration below reads
                // the new value.
                GeneralOfficeSettings.SetIsHardwareAccelerationEnabled(isEnabled
                    ? HardwareAccelerationSetting.Enabled
                    : HardwareAccelerationSetting.Disabled).Wait();
                RaisePropertyChanged(nameof(IsHardwareAccelerationEnabled));
                ApplyHardwareAcceleration();
            }
        }
    }

    private void ApplyHardwareAcceleration()
    {
        if (GeneralOfficeSettings.IsHardwareAccelerationEnabled == HardwareAccelerationSetting.Disabled &&
            !isReportedToSentry)
        {
            VideoCardInfo videoCardInfo = HWAccelerationUtils.GetVideoCardIdentification();
            Dictionary<string, object> props = new()
            {
                { "VideoCardName", videoCardInfo?.Name },
                { "DriverVersion", videoCardInfo?.DriverVersion }
            };
            MsTelemetry.Instance.SendEvent("quarefen.OfficeSuite.Windows.Common.HardwareAccelerationDisabled", props);
            isReportedToSentry = true;
        }

        HWAccelerationUtils.InitHWAcceleration();
    }
}
