using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace QuareFen.Windows.Appx
{
	/// <summary>
	/// Polyfill for the following problem:
	/// https://support.microsoft.com/en-gb/windows/desktop-shortcuts-for-apps-you-ve-downloaded-from-the-microsoft-store-925f7a50-1ecd-49ca-9f08-d28f43e2b0a7.
	/// This problem exists only on Windows 10.
	/// WindowsApps directory contains all packages which are installed. Desktop shortcuts created by default use the AppExecutionAlias, to which user may not have access to, resulting in error windows when starting the app.
	/// The polyfill is for redirecting all desktop shortcuts to the AppX over full path.
	/// <para>This solution is threaded over different processes (for example both OfficeSuite and DocumentManager are using this class).</para>
	/// <para>Note: DeskBand is not making its own shortcut so there is no need for polyfill there.</para>
	/// </summary>
	public class Windows10PackageShortcutsPolyfill
	{
		private readonly ILogger logger;

		/// <summary>
		/// Creates instance of <see cref="Windows10PackageShortcutsPolyfill"/>.
		/// </summary>
		public Windows10PackageShortcutsPolyfill(
			ILogger logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// Enables AppX executable desktop shortcuts.
		/// </summary>
		public async Task EnableAppxDesktopShortcutsAsync(CancellationToken cancellationToken)
		{
			var deploymentType = DeploymentTypeDetector.DeploymentType;
			// Runs only on systems below Windows 11 and only for package deployments; everything
			// else just logs and returns.
			if (!WindowsVersion.IsWindows11orHigher() && deploymentType.IsPackage())
			{
				logger.LogInfo($"{nameof(Windows10PackageShortcutsPolyfill)}.EnableAppxDesktopShortcutsAsync: Starting...");

				await Task.Run(() =>
				{
					// Several processes run this code, so the named cross-process mutex serialises
					// them around the shared registry key and the shortcut files.
					using var mutex = new CrossProcessSynchronizationMutex("PackageDesktopShortcuts");
					// -1 waits without a timeout; the cancellation token only matters before the
					// task starts.
					mutex.WaitOne(-1);

					var registry = new PackageDesktopShortcutsRegistry(
								new MsRegistryKey(
									new DefaultMsRegistryKeyNameProvider(deploymentType).GetSubKeyPath("DesktopShortcuts"),
									false),
								logger);

					// Dependencies.
					foreach (var package in Package.Current.Dependencies.Where(p => p.IsOptional))
					{
						var pds = new PackageDesktopShortcuts(
							registry,
							logger,
							package);

						pds.EnsureShortcuts();
					}

					// Package.
					var main = new PackageDesktopShortcuts(
						registry,
						logger,
						Package.Current);

					main.EnsureShortcuts();

					logger.LogInfo($"{nameof(Windows10PackageShortcutsPolyfill)}.EnableAppxDesktopShortcutsAsync: Finished.");
				}, cancellationToken).ConfigureAwait(false);
			}
			else
			{
				logger.LogInfo($"{nameof(Windows10PackageShortcutsPolyfill)}.EnableAppxDesktopShortcutsAsync: Current OS version is Windows 11 or higher, or DeploymentType is not Package. Skipping.");
			}
		}
	}
}
