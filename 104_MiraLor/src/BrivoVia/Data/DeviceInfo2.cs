/*
 * Gathers device, operating system, display and installation details into a plain property bag.
 * The only path that fills it is Load or LoadAsync, which call the private constructor; LoadAsync
 * just runs Load on the thread pool. The constructor reads environment info, WMI, WPF system
 * parameters and the install-data registries inside one try block. A failure there is logged and
 * leaves that property and every later one at its default. Equals compares every property by
 * value.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

using QuareFen.Configuration.Installer;
using QuareFen.Logging;

using QuareFen.Windows.Device;


namespace QuareFen.BrivoVia.Data;

public class DeviceInfo2
{
    /// <summary>
    /// String properties start as empty, so a value that was never collected reads as an empty
    /// string.
    /// </summary>
    public string OS { get; set; } = string.Empty;
    public string Form { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public string WindowsVersion { get; set; } = string.Empty;
    public string WindowsName { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string BuildNumber { get; set; } = string.Empty;
    public string MachineName { get; set; } = string.Empty;
    /// <summary>
    /// Holds only the whole-hour part of the local UTC offset; see the constructor.
    /// </summary>
    public int Timezone { get; set; }
    public int Dpi { get; set; }
    public int ScreenWidth { get; set; }
    public int ScreenHeight { get; set; }
    public bool Is64BitOS { get; set; }
    public string ClientId { get; set; } = string.Empty;
    public string AnalyticsProperty { get; set; } = string.Empty;
    public string InstallationId { get; set; } = string.Empty;
    public string InstallationSource { get; set; } = string.Empty;

    /// <summary>
    /// One shared instance built by the public constructor, with every property at its default.
    /// </summary>
    public static DeviceInfo2 Empty { get; } = new();

    /// <summary>
    /// Leaves every property at its default; data collection happens only in the private overload.
    /// </summary>
    public DeviceInfo2()
    {
    }

    /// <summary>
    /// Assignments run in order, so an exception, for example from GetCurrentDPI, keeps the values
    /// set before it and skips the rest; the two log calls record a fixed message and then the full
    /// exception text.
    /// </summary>
    private DeviceInfo2(IInstallDataRegistries installDataRegistries)
    {
        try
        {
            OS = "Windows";
            Form = "pc";
            EnvironmentInfo environmentInfo = new EnvironmentInfo();
            AppVersion = environmentInfo.AppVersion;
            BuildNumber = environmentInfo.BuildNumber;
            Manufacturer = environmentInfo.Manufacturer;
            Model = environmentInfo.Model;
            WindowsVersion = Environment.OSVersion.Version.ToString();
            WindowsName = GetWindowsName();
            // The offset is taken for the current moment, so it reflects whatever daylight saving
            // applies now.
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // TimeSpan.Hours drops the minutes: an offset of +05:30 stores 5, and -03:30 stores
            // -3.
            Timezone = offset.Hours;
            Dpi = QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI();
            // The casts drop any fraction of the WPF primary screen size, so 1365.33 becomes 1365.
            ScreenWidth = (int)System.Windows.SystemParameters.PrimaryScreenWidth;
            ScreenHeight = (int)System.Windows.SystemParameters.PrimaryScreenHeight;
            Is64BitOS = Environment.Is64BitOperatingSystem;
            UserName = Environment.UserName;
            MachineName = environmentInfo.GetMachineName();
            // ClientId and InstallationId stay empty when the matching Try call returns false; the
            // nickname and installation source are assigned whatever the registries return.
            if (installDataRegistries.TryReadInstallerAnalyticsId(out var clientId))
            {
                ClientId = clientId;
            }
            AnalyticsProperty = installDataRegistries.GetProductPrimaryNickName();
            if (installDataRegistries.TryReadInstallerId(out var installerId))
            {
                InstallationId = installerId;
            }
            InstallationSource = installDataRegistries.ReadInstallationSource();
        }
        catch (Exception ex)
        {
            Log.WriteError("DeviceInfo", "Failed load of device info.");
            Log.WriteError("DeviceInfo", ex.ToString());
        }
    }

    public static DeviceInfo2 Load(IInstallDataRegistries installDataRegistries)
    {
        return new DeviceInfo2(installDataRegistries);
    }

    /// <summary>
    /// Task.Run moves the whole collection, WMI queries included, onto a thread-pool thread; the
    /// task's result is what Load returns.
    /// </summary>
    public static Task<DeviceInfo2> LoadAsync(IInstallDataRegistries installDataRegistries)
    {
        return Task.Run(() =>
        {
            return Load(installDataRegistries);
        });
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as DeviceInfo2);
    }

    /// <summary>
    /// The two-argument object.Equals is used for each pair, so two nulls count as equal and the
    /// integer and boolean fields compare by value.
    /// </summary>
    public bool Equals(DeviceInfo2? other)
    {
        return other != null &&
               Equals(this.AppVersion, other.AppVersion) &&
               Equals(this.BuildNumber, other.BuildNumber) &&
               Equals(this.WindowsVersion, other.WindowsVersion) &&
               Equals(this.WindowsName, other.WindowsName) &&
               Equals(this.Timezone, other.Timezone) &&
               Equals(this.Dpi, other.Dpi) &&
               Equals(this.ScreenWidth, other.ScreenWidth) &&
               Equals(this.ScreenHeight, other.ScreenHeight) &&
               Equals(this.Is64BitOS, other.Is64BitOS) &&
               Equals(this.Manufacturer, other.Manufacturer) &&
               Equals(this.Model, other.Model) &&
               Equals(this.UserName, other.UserName) &&
               Equals(this.OS, other.OS) &&
               Equals(this.Form, other.Form) &&
               Equals(this.MachineName, other.MachineName) &&
               Equals(this.ClientId, other.ClientId) &&
               Equals(this.AnalyticsProperty, other.AnalyticsProperty) &&
               Equals(this.InstallationId, other.InstallationId) &&
               Equals(this.InstallationSource, other.InstallationSource);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Queries WMI for the Caption of the first Win32_OperatingSystem row; the using declarations
    /// dispose the searcher, the result collection and the object. No row, a null caption or any
    /// exception gives "Unknown", and exceptions are logged.
    /// </summary>
    private string GetWindowsName()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            using var results = searcher.Get();
            using var first = results.Cast<ManagementObject>().FirstOrDefault();
            var name = first?.GetPropertyValue("Caption");
            return name != null ? name.ToString() : "Unknown";
        }
        catch (Exception ex)
        {
            Log.WriteError("DeviceInfo", "Failed to get windows name.");
            Log.WriteError("DeviceInfo", ex.ToString());
        }
        return "Unknown";
    }

    /// <summary>
    /// Same pattern as GetWindowsName, reading Manufacturer from the first Win32_ComputerSystem
    /// row, or "Unknown".
    /// </summary>
    private string GetManufacturer()
    {
        try
        {
            var brand = (from x in new ManagementObjectSearcher("SELECT Manufacturer FROM Win32_ComputerSystem").Get().Cast<ManagementObject>()
                         select x.GetPropertyValue("Manufacturer")).FirstOrDefault();
            return brand != null ? brand.ToString() : "Unknown";
        }
        catch (Exception ex)
        {
            Log.WriteError("DeviceInfo", "Failed to get manufacturer.");
            Log.WriteError("DeviceInfo", ex.ToString());
        }
        return "Unknown";
    }

    /// <summary>
    /// Same pattern again, reading Model from the first Win32_ComputerSystem row, or "Unknown".
    /// </summary>
    private string GetModel()
    {
        try
        {
            var model = (from x in new ManagementObjectSearcher("SELECT Model FROM Win32_ComputerSystem").Get().Cast<ManagementObject>()
                         select x.GetPropertyValue("Model")).FirstOrDefault();
            return model != null ? model.ToString() : "Unknown";
        }
        catch (Exception ex)
        {
            Log.WriteError("DeviceInfo", "Failed to get model.");
            Log.WriteError("DeviceInfo", ex.ToString());
        }
        return "Unknown";
    }
}
