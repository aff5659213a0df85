/*
 * Collects a snapshot of the machine, OS, screen and installation into a DeviceInfo2, either
 * synchronously or on a thread-pool thread. Both entry points share one worker that fills the
 * object field by field inside a single try block, so a failure is logged and the partly filled
 * object is still returned. The Windows marketing name comes from a native branding call that
 * falls back to "Unknown" on its own.
 */
using QuareFen.Windows.Device;
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using QuareFen.Wpf.Utils;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

namespace MiraLor.BrivoVia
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

		/// <summary>
		/// Task.Run moves the work off the caller's thread, and the result is built the same way
		/// Load builds it.
		/// </summary>
		public async Task<DeviceInfo2> LoadAsync() =>
			await Task.Run(() => LoadCore());

		public DeviceInfo2 Load() => LoadCore();

		private DeviceInfo2 LoadCore()
		{
			DeviceInfo2 deviceInfo = new DeviceInfo2();

			try
			{
				// These fixed values are set first, so they are already filled if a later step
				// throws.
				deviceInfo.OS = "Windows";
				deviceInfo.Form = "pc";

				EnvironmentInfo environmentInfo = new EnvironmentInfo();

				deviceInfo.AppVersion = environmentInfo.AppVersion;
				deviceInfo.BuildNumber = environmentInfo.BuildNumber;
				deviceInfo.Manufacturer = environmentInfo.Manufacturer;
				deviceInfo.Model = environmentInfo.Model;
				deviceInfo.WindowsVersion = Environment.OSVersion.Version.ToString();
				deviceInfo.WindowsName = GetWindowsName();
				// Hours truncates the offset, so +05:30 gives 5 and -03:30 gives -3.
				deviceInfo.Timezone = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
				deviceInfo.Dpi = UIHelper.GetCurrentDPI();
				deviceInfo.ScreenWidth = (int)SystemParameters.PrimaryScreenWidth;
				deviceInfo.ScreenHeight = (int)SystemParameters.PrimaryScreenHeight;
				deviceInfo.Is64BitOS = Environment.Is64BitOperatingSystem;
				deviceInfo.UserName = Environment.UserName;
				deviceInfo.MachineName = environmentInfo.GetMachineName();

				// When a registry read fails, the id keeps whatever default DeviceInfo2 gives it.
				if (installDataRegistries.TryReadInstallerAnalyticsId(out var installerAnalyticsId))
					deviceInfo.ClientId = installerAnalyticsId;

				deviceInfo.AnalyticsProperty = "quarefen";

				if (installDataRegistries.TryReadInstallerId(out var installerId))
					deviceInfo.InstallationId = installerId;

				deviceInfo.InstallationSource = installDataRegistries.ReadInstallationSource();
			}
			catch(Exception e)
			{
				logger.LogError("Failed load of device info.", e);
			}

			return deviceInfo;
		}

		[DllImport("winbrand.dll", CharSet = CharSet.Unicode)]
		static extern string BrandingFormatString(string format);

		private string GetWindowsName()
		{
			try
			{
				// Any exception from the native call, including a missing DLL or entry point, is
				// logged and the method returns "Unknown".
				return BrandingFormatString("%WINDOWS_LONG%");
			}
			catch(Exception e)
			{
				logger.LogError("Failed to get windows name.", e);
			}
			
			return "Unknown";
		}
	}
}
