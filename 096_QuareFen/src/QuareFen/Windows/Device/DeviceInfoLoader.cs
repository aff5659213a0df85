/*
 * Builds a DeviceInfo2 snapshot of the running machine: fixed OS and form values, app version and
 * hardware facts from EnvironmentInfo, the Windows version and branded name, the UTC offset,
 * display metrics, user and machine names, and installer data read through IInstallDataRegistries.
 * Load runs the work on the calling thread and LoadAsync runs it on a thread-pool task; both go
 * through LoadCore. LoadCore logs any exception rather than throwing and returns the object as
 * filled so far. The Windows name comes from winbrand.dll through P/Invoke and has its own
 * fallback.
 */
#nullable enable

using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Display;
using QuareFen.Windows.Extensions;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Windows.Win32;
using Windows.Win32.Security.Cryptography;

namespace QuareFen.Windows.Device
{
    public class DeviceInfoLoader : IDeviceInfoLoader
    {
        private readonly IInstallDataRegistries installDataRegistries;
        private readonly ILogger logger;

        public DeviceInfoLoader(IInstallDataRegistries installDataRegistries, ILogger logger)
        {
            this.installDataRegistries = installDataRegistries;
            this.logger = logger;
        }

        public async Task<DeviceInfo2> LoadAsync()
        {
            return await Task.Run(() => LoadCore());
        }

        public DeviceInfo2 Load()
        {
            return LoadCore();
        }

        /// <summary>
        /// Fields are set in order, so when a step throws, every field set before it keeps its
        /// value and the rest keep their defaults; the object is returned either way, never null.
        /// </summary>
        private DeviceInfo2 LoadCore()
        {
            var deviceInfo = new DeviceInfo2();

            try
            {
                deviceInfo.OS = "Windows";
                deviceInfo.Form = "pc";

                var environmentInfo = new EnvironmentInfo();
                deviceInfo.AppVersion = environmentInfo.AppVersion;
                deviceInfo.BuildNumber = environmentInfo.BuildNumber;
                deviceInfo.Manufacturer = environmentInfo.Manufacturer;
                deviceInfo.Model = environmentInfo.Model;

                deviceInfo.WindowsVersion = Environment.OSVersion.Version.ToString();
                deviceInfo.WindowsName = GetWindowsName();

                TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                // Only the whole-hour part is kept, so a +5:30 offset gives 5 and -3:30 gives -3;
                // GetUtcOffset on the current time includes any daylight saving in effect.
                deviceInfo.Timezone = utcOffset.Hours;
                deviceInfo.Dpi = DisplayMetrics.Dpi;
                deviceInfo.ScreenWidth = DisplayMetrics.PrimaryScreenWidth;
                deviceInfo.ScreenHeight = DisplayMetrics.PrimaryScreenHeight;
                deviceInfo.Is64BitOS = Environment.Is64BitOperatingSystem;
                deviceInfo.UserName = Environment.UserName;
                deviceInfo.MachineName = environmentInfo.GetMachineName();

                // Analytics client ID
                if (installDataRegistries.TryReadInstallerAnalyticsId(out string analyticsClientId))
                    deviceInfo.ClientId = analyticsClientId;

                deviceInfo.AnalyticsProperty = "quarefen";

                // InstallationID
                if (installDataRegistries.TryReadInstallerId(out string installationId))
                    deviceInfo.InstallationId = installationId;

                // Unlike the two reads above, this one has no Try guard, so if it throws, the
                // catch below logs it and the earlier fields stand.
                deviceInfo.InstallationSource = installDataRegistries.ReadInstallationSource();
            }
            catch (Exception ex)
            {
                logger.LogError("Failed load of device info.", ex);
            }

            return deviceInfo;
        }

        /// <summary>
        /// Returns the expanded %WINDOWS_LONG% branding text, or "Unknown" when the native call
        /// throws, for example when the DLL or its entry point cannot be loaded.
        /// </summary>
        private string GetWindowsName()
        {
            try
            {
                return BrandingFormatString("%WINDOWS_LONG%");
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to get windows name.", ex);
            }

            return "Unknown";
        }

        /// <summary>
        /// CharSet.Unicode marshals both the format argument and the returned string as UTF-16.
        /// </summary>
        [DllImport("winbrand.dll", CharSet = CharSet.Unicode)]
        private static extern string BrandingFormatString(string format);
    }
}
