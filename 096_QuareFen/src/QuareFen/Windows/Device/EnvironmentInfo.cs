/*
 * Gathers application and machine facts once, in the constructor: app version and build number, OS
 * version, and manufacturer and model from SystemSupportInfo. The manufacturer and model lookups
 * log failures and fall back to "Unknown", so they never make construction fail. LoadAsync runs
 * the constructor on the thread pool, and the machine name is read on demand instead of being
 * stored.
 */
#nullable enable

using QuareFen.Configuration.Installer;
using QuareFen.BrivoVia;
using QuareFen.Utils;
using System;
using System.Threading.Tasks;
using Windows.System.Profile.SystemManufacturers;
using Windows.Win32;
using QuareFen.Logging;

namespace QuareFen.Windows.Device
{
    public class EnvironmentInfo : IEnvironmentInfo
    {
        public EnvironmentInfo()
        {
            var version = ApplicationVersion.GetCurrentApplicationVersion();
            AppVersion = version.ToString();
            BuildNumber = version.Build.ToString();

            this.WindowsVersion = Environment.OSVersion.Version.ToString();
            Manufacturer = GetManufacturer();
            Model = GetModel();
        }

        public string AppVersion { get; }

        public string WindowsVersion { get; }

        public string Manufacturer { get; }

        public string Model { get; }

        public string BuildNumber { get; }

        public static Task<IEnvironmentInfo> LoadAsync()
        {
            return Task.Run<IEnvironmentInfo>(() => new EnvironmentInfo());
        }

        private static string GetManufacturer()
        {
            try
            {
                return SystemSupportInfo.LocalDeviceInfo.SystemManufacturer;
            }
            catch (Exception exc)
            {
                Log.WriteError("DeviceInfo", "Failed to get manufacturer.", exc);
            }

            return "Unknown";
        }

        private static string GetModel()
        {
            try
            {
                return SystemSupportInfo.LocalDeviceInfo.SystemProductName;
            }
            catch (Exception exc)
            {
                Log.WriteError("DeviceInfo", "Failed to get model.", exc);
            }

            return "Unknown";
        }

        /// <summary>
        /// On failure this returns null, not "Unknown" as the other lookups do, so callers must
        /// allow for a missing name; DeviceInfoLoader assigns it directly to MachineName.
        /// </summary>
        public string? GetMachineName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception ex)
            {
                Log.WriteError("DeviceInfo", "Failed to get machine name.", ex);
            }

            return null;
        }
    }
}
