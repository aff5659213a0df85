/*
 * Final wizard step of the MSI-to-MSIX migration, which offers to remove the product's old MSI
 * bundle. Choosing to clean takes a named cross-process mutex. Only if this call created the mutex
 * does it start a background uninstall, which holds the mutex until the uninstaller exits. In both
 * cases the wizard finishes at once without waiting. The app id selects the pair of upgrade codes
 * used to detect the bundle, and failures during detection or uninstall are sent to telemetry and
 * logged rather than thrown. Skipping records a decline in analytics and finishes.
 */
#nullable enable

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Telemetry;

using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration.Cleanup
{

	internal class MsixMigrationCleanupViewModel : WizardStepViewModel
	{
		// PdfExtra bundle information
		private const string PdfExtraBundleUpgradeCode = "{7C68C560-F1A7-4A33-BBDB-9993399D138E}";
		private const string PdfExtraLastReleaseBundleRegistryUpgradeCode = "{fd29ac89-aaac-4e33-a2c7-89b8c985776a}";

		// Telrezo bundle information
		private const string TelreZoBundleUpgradeCode = "{199C35C8-195E-4F4C-A597-E8A1AA428100}";
		private const string TelreZoLastReleaseBundleRegistryUpgradeCode = "{5507ede0-a538-4e04-ba33-90f306ba6295}";

		// Office Suite bundle information
		private const string OfficeSuiteBundleUpgradeCode = "{D788C626-657B-4957-9701-4B4F4CCC123C}";
		private const string OfficeSuiteLastReleaseBundleRegistryUpgradeCode = "{fb75dc85-ee9d-4817-be50-8f6ea792d7bf}";

		private const string MigrationCleanupMutexName = "MigrationCleanup_AB4FB06E-0A74-44E0-AF25-82AF64A2D062";

		private readonly ILogger logger;
		private readonly ITelemetry telemetry;
		private readonly BrivoViaAppInfo appInfo;
		private readonly IGA4Analytics analytics;
		private readonly string trackingId;
		private readonly ProductMigrationInfoProvider productMigrationInfo;

		public override string Id { get; } = "Cleanup";

		public MsixMigrationCleanupViewModel(IStepTransition stepTransition,
			ILogger logger,
			ITelemetry telemetry,
			BrivoViaAppInfo appInfo,
			IGA4Analytics analytics,
			string trackingId)
			: base(stepTransition)
		{
			CleanMsiCommand = new DelegateCommand(CleanMsi);
			SkipCommand = new DelegateCommand(Skip);
			this.logger = logger;
			this.telemetry = telemetry;
			this.appInfo = appInfo;
			this.analytics = analytics;
			this.trackingId = trackingId;
			productMigrationInfo = new ProductMigrationInfoProvider();
			
			var (productName, whishProductName) = productMigrationInfo.GetDisplayProductNamePair(appInfo.AppId);

			Subtitle = string.Format(SharedStrings.CleanupMsiMigrationDialogSubTitle, productName, whishProductName);
			UninstallButtonTitle = string.Format(SharedStrings.CleanupMsiMigrationButton, productName);
		}

		public string Subtitle { get; }

		public string UninstallButtonTitle { get; }

		public ICommand CleanMsiCommand { get; }

		public ICommand SkipCommand { get; }

		private void CleanMsi(object? obj)
		{
			// Lock for the sibling app uninstalling the MSI bundle post MSIX migration
			var crossAppMutex = new CrossProcessSynchronizationMutex(MigrationCleanupMutexName);
			// If the mutex was not newly created, the handle is released at once and no uninstall
			// starts from this call.
			if (crossAppMutex.CreatedNew)
			{
				// Purposely fire-and-forget; the mutex is held until the uninstall ends
				UninstallAndRelease(crossAppMutex).Forget(logger);
			}
			else
			{
				crossAppMutex.Dispose();
			}

			// This runs on both branches, so the wizard closes while the uninstall may still be
			// running in the background.
			stepTransition.Finish();
		}

		private async Task UninstallAndRelease(CrossProcessSynchronizationMutex crossAppMutex)
		{
			try
			{
				await Uninstall();
			}
			finally
			{
				// Released in finally so the mutex is freed even if Uninstall throws, which lets a
				// later attempt acquire it.
				crossAppMutex.Dispose();
			}
		}

		private async Task Uninstall()
		{
			try
			{
				await UninstallViaInstaller();
			}
			catch (Exception exception)
			{
				// This catch also receives the ArgumentException thrown for an unsupported app id,
				// so such a product only produces a telemetry report and a log line.
				var productName = productMigrationInfo.GetProductNameToClean(appInfo.AppId);
				telemetry.SendException($"An error occurred while running the uninstaller for {productName}", exception);
				logger.LogError($"An error occurred while running the {productName}: {exception.Message}");
			}
		}

		private async Task UninstallViaInstaller()
		{
			var upgradeCodeInfo = GetProductUpgradeCodeInfo();

			var msiUninstaller = new MsiUninstaller(logger);
			// Detection is given both the bundle upgrade code and the last release's registry
			// upgrade code. When the result is not installed, the method returns without tracking
			// or uninstalling.
			var result = await msiUninstaller.IsBundleInstalledAsync(upgradeCodeInfo.UpgradeCode, upgradeCodeInfo.LastReleaseRegistryUpgradeCode);
			if (result.IsInstalled)
			{
				logger.LogInfo("msi is detected for uninstall.");
				analytics.TrackMigrationCleanupStart(trackingId, Id);
				using (var uninstall = msiUninstaller.UninstallBundle(result.UninstallCommand))
				{
					// Waited on so that the caller's mutex is held until the uninstall ends.
					if (uninstall != null)
					{
						// WaitForExit blocks, so it runs on a pool thread, which keeps the
						// awaiting caller's thread free; the handle is disposed only after the
						// process has exited.
						await Task.Run(() => uninstall.WaitForExit());
					}
				}
			}
		}

		private UpgradeCodeInfo GetProductUpgradeCodeInfo()
		{
			// Example: app id com.quarefen.windows.appx.galletra selects the PdfExtra pair, while
			// any id other than the three listed throws.
			return appInfo.AppId switch
			{
				"com.quarefen.windows.appx.drarator" => new UpgradeCodeInfo(OfficeSuiteBundleUpgradeCode, OfficeSuiteLastReleaseBundleRegistryUpgradeCode),
				"com.quarefen.windows.appx.galletra" => new UpgradeCodeInfo(PdfExtraBundleUpgradeCode, PdfExtraLastReleaseBundleRegistryUpgradeCode),
				"com.quarefen.windows.appx.telrezo" => new UpgradeCodeInfo(TelreZoBundleUpgradeCode, TelreZoLastReleaseBundleRegistryUpgradeCode),
				_ => throw new ArgumentException($"Product {appInfo.AppId} is not supported."),
			};
		}


		private void Skip(object? obj)
		{
			analytics.TrackMigrationCleanupDecline(trackingId, Id);
			stepTransition.Finish();
		}
	}
}
