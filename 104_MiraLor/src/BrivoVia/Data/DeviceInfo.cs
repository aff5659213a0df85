/*
 * Collects a snapshot of the machine and runtime when it is constructed. Load builds a snapshot by
 * reading the Windows version and WMI caption, the app version and hardware details from
 * EnvironmentInfo, the local UTC offset, DPI, primary screen size, bitness, user name and machine
 * name, and it fixes OS and Form to constant labels. LoadAsync runs the same collection on a
 * thread-pool thread. Any failure during collection is logged instead of thrown, so callers always
 * get an instance, possibly with default fields. Two snapshots count as equal when every collected
 * field matches.
 */
using Microsoft.Win32;
using MiraLor.Device;
using QuareFen.Wpf.Utils;
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    [Obsolete("Old settings used for binary serialization/deserialization. Use DeviceInfo2")]
    public class DeviceInfo
    {
        public readonly string OS = string.Empty;

        public readonly string Form = string.Empty;

        public readonly string AppVersion = string.Empty;

        public readonly int Timezone;

        public readonly string WindowsVersion = string.Empty;

        public readonly int Dpi;

        public readonly int ScreenWidth;

        public readonly int ScreenHeight;

        public readonly bool Is64BitOS;

        public readonly string WindowsName = string.Empty;

        public readonly string Manufacturer = string.Empty;

        public readonly string Model = string.Empty;

        public readonly string UserName = string.Empty;

        public readonly string BuildNumber = string.Empty;

        public readonly string MachineName = string.Empty;

        /// <summary>
        /// Built by the parameterless constructor, so every string is empty and every number and
        /// flag is zero or false.
        /// </summary>
        public static DeviceInfo Empty = new DeviceInfo();

        private DeviceInfo() { }

        private DeviceInfo(string appId)
        {
            // If a step throws, fields assigned before it keep their values and later ones stay at
            // their defaults; the error is logged and nothing leaves the constructor.
            try
            {
                OS = "Windows";
                Form = "pc";

                EnvironmentInfo environmentInfo = new();
                AppVersion = environmentInfo.AppVersion;
                BuildNumber = environmentInfo.BuildNumber;
                Manufacturer = environmentInfo.Manufacturer;
                Model = environmentInfo.Model;
                WindowsVersion = Environment.OSVersion.Version.ToString();
                WindowsName = GetWindowsName();

                // The offset is taken for the current moment, so it includes daylight saving, and
                // only whole hours are kept: +5:30 gives 5 and -3:30 gives -3.
                TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                Timezone = utcOffset.Hours;

                Dpi = UIHelper.GetCurrentDPI();
                // The cast truncates any fractional part of the device-independent sizes that WPF
                // reports.
                ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
                ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;

                Is64BitOS = Environment.Is64BitOperatingSystem;
                UserName = Environment.UserName;
                MachineName = environmentInfo.GetMachineName();
            }
            catch (Exception e)
            {
                QuareFen.Logging.Log.WriteError(nameof(DeviceInfo), "Failed load of device info.");
                QuareFen.Logging.Log.WriteError(nameof(DeviceInfo), e.ToString());
            }
        }

        public static DeviceInfo Load(string appId)
        {
            return new DeviceInfo(appId);
        }

        public static Task<DeviceInfo> LoadAsync()
        {
            // Runs the synchronous Load on a thread-pool thread so the WMI query does not block
            // the caller.
            return Task.Run(() =>
            {
                return Load(string.Empty);
            });
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceInfo);
        }

        public bool Equals(DeviceInfo other)
        {
            // Compares all fifteen fields, using the static object.Equals, which accepts nulls and
            // compares the boxed ints and bools by value.
            return other != null && Equals(AppVersion, other.AppVersion) && Equals(BuildNumber, other.BuildNumber) &&
                   Equals(WindowsVersion, other.WindowsVersion) && Equals(WindowsName, other.WindowsName) &&
                   Equals(Timezone, other.Timezone) && Equals(Dpi, other.Dpi) &&
                   Equals(ScreenWidth, other.ScreenWidth) &&
                   Equals(ScreenHeight, other.ScreenHeight) && Equals(Is64BitOS, other.Is64BitOS) &&
                   Equals(Manufacturer, other.Manufacturer) && Equals(Model, other.Model) &&
                   Equals(UserName, other.UserName) && Equals(OS, other.OS) && Equals(Form, other.Form) &&
                   Equals(MachineName, other.MachineName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private string GetWindowsName()
        {
            try
            {
                // Queries WMI for the OS caption and returns the first row's Caption; it returns
                // "Unknown" when there is no row, the value is null, or the query throws.
                using var search = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                using var collection = search.Get();

                var result = collection.Cast<ManagementObject>().Select(x =>
                {
                    return x.GetPropertyValue("Caption");
                }).FirstOrDefault();

                return result == null ? "Unknown" : result.ToString();
            }
            catch (Exception e)
            {
                QuareFen.Logging.Log.WriteError(nameof(DeviceInfo), "Failed to get windows name.");
                QuareFen.Logging.Log.WriteError(nameof(DeviceInfo), e.ToString());
            }

            return "Unknown";
        }
    }
}
