/*
 * Decides whether to show two drive promotion cards and handles their buttons. The download card
 * appears while the sync client is not installed. The setup card appears while the drive is not
 * configured and the user has chosen "not now". Closing either card stores the current UTC time in
 * shared settings and recomputes visibility, which hides the card for seven days. The setup button
 * starts the client, and the download button opens a download URL whose referrer depends on which
 * product is running.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.Windows.Registries;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.OptionsViewModels;
using MiraLor.DialogServices;
using MiraLor.Installations;
using QuareFen.Localization.Resources;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class DriveCardsViewModel : BindableBase
    {
        /// <summary>
        /// Referrer passed to the download URL; DownloadTelreZo picks PEReferrer for the PDF editor
        /// and OSReferrer otherwise.
        /// </summary>
        private const string OSReferrer = "oswin-mddownload-banner";
        private const string PEReferrer = "pewin-mddownload-banner";

        private readonly InstallationChecker installationChecker;
        private readonly IBrivoViaService brivoViaService;
        private readonly ProcessStarter processStarter;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly ITelreZoLocations telreZoLocations;
        private readonly CommonDialogService dialogService;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly ISharedSettingsRepository sharedSettingsRepository;

        private bool showSetupCard;
        private bool showDownloadCard;

        public DriveCardsViewModel(IBrivoViaService brivoViaService, CommonDialogService dialogService, IOfficeSuiteUrlBuilder urlBuilder, ISharedSettingsRepository sharedSettingsRepository, ITelreZoIntegration telreZoIntegration, ITelreZoLocations telreZoLocations)
        {
            this.brivoViaService = brivoViaService;
            this.dialogService = dialogService;
            this.urlBuilder = urlBuilder;
            this.sharedSettingsRepository = sharedSettingsRepository;
            // Built here rather than injected, reading installation state from the registry.
            installationChecker = new InstallationChecker(new QuarefenRegistries());
            processStarter = new ProcessStarter();
            this.telreZoIntegration = telreZoIntegration;
            this.telreZoLocations = telreZoLocations;

            SetupTelreZoCommand = new DelegateCommand(SetupTelreZo);
            CloseSetupCardCommand = new DelegateCommand(CloseSetupTelreZoCard);
            DownloadTelreZoCommand = new DelegateCommand(DownloadTelreZo);
            CloseDownloadCardCommand = new DelegateCommand(CloseDownloadTelreZoCard);
        }

        public ICommand CloseSetupCardCommand { get; }
        public ICommand DownloadTelreZoCommand { get; }
        public ICommand CloseDownloadCardCommand { get; }
        public ICommand SetupTelreZoCommand { get; }

        public bool ShowSetupCard
        {
            get => showSetupCard;
            protected set => SetProperty(ref showSetupCard, value);
        }

        public bool ShowDownloadCard
        {
            get => showDownloadCard;
            protected set => SetProperty(ref showDownloadCard, value);
        }

        /// <summary>
        /// Recomputes both card flags from current installation, configuration and settings; the
        /// view should call it whenever these may have changed.
        /// </summary>
        public void Refresh()
        {
            ShowDownloadCard = ShouldShowDownloadDriveCard();
            ShowSetupCard = ShouldShowSetupDriveCard();
        }

        protected bool ShouldShowSetupDriveCard()
        {
            // Configuration is checked for the signed-in account, so another account's sync setup
            // does not hide the card.
            bool driveConfigured = CloudDrivesManager.IsTelreZoConfigured(brivoViaService.User.Account, telreZoLocations);

            if (!driveConfigured)
            {
                // Read from disk, so the "not now" flag that another program wrote is seen.
                var settings = sharedSettingsRepository.Read<ITelreZoSettings>(DataLoadingMode.FromDisk);

                // Both conditions are required: the user must have chosen "not now", and more than
                // seven days must have passed since the card was last closed.
                if (settings.SetupDriveNotNowSelected && CardNotShownForTheLast7Days(settings.DriveCardClosedDateTime))
                {
                    return true;
                }
            }

            return false;
        }

        protected bool ShouldShowDownloadDriveCard()
        {
            bool telreZoInstalled = installationChecker.IsTelreZoInstalled();

            // Uses the default loading mode, unlike the setup card, which forces a read from disk.
            if (!telreZoInstalled && CardNotShownForTheLast7Days(sharedSettingsRepository.Read<ITelreZoSettings>().DownloadDriveCardClosedDateTime))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The comparison is strict. A card closed exactly seven days ago stays hidden, and it
        /// reappears one tick later. A close time of DateTime.MinValue always gives true.
        /// </summary>
        private static bool CardNotShownForTheLast7Days(DateTime cardClosedDateTime)
        {
            return DateTime.UtcNow - cardClosedDateTime > TimeSpan.FromDays(7);
        }

        private void CloseSetupTelreZoCard()
        {
            // The timestamp is saved before visibility is recomputed, so the new near-zero age
            // hides the card immediately.
            sharedSettingsRepository.Write((ITelreZoSettings settings) => { settings.DriveCardClosedDateTime = DateTime.UtcNow; });

            ShowSetupCard = ShouldShowSetupDriveCard();
        }

        /// <summary>
        /// async void for use as a command; failures are logged and shown as a message box instead
        /// of propagating.
        /// </summary>
        private async void SetupTelreZo()
        {
            try
            {
                await telreZoIntegration.StartTelreZo();
            }
            catch (Exception e)
            {
                Log.InfoWithTag(nameof(CloudBrowserViewModel), $"Cannot start: '{StringConstants.TelreZoExe}' {e}");
                dialogService.ShowMessageBox(SharedStrings.OSM_GenericErrorMessage, EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Hand);
            }
        }

        private void DownloadTelreZo()
        {
            string referrer;

            if (ProductIdentifier.IsPdfEditor)
            {
                referrer = PEReferrer;
            }
            else
            {
                referrer = OSReferrer;
            }

            // Opened through ProcessStarter's associated-application call, so the URL goes to the
            // system's registered handler.
            string url = urlBuilder.BuildDownloadTelreZoUrl(referrer);
            try
            {
                processStarter.OpenFileUsingAssociatedApplication(url);
            }
            catch (Exception e)
            {
                Log.InfoWithTag(nameof(CloudBrowserViewModel), $"Cannot open url: {url} in browser' {e}");
                dialogService.ShowMessageBox(SharedStrings.OSM_GenericErrorMessage, EldaNix.ApplicationName, GaldeTixButton.OK, GaldeTixImage.Hand);
            }
        }

        private void CloseDownloadTelreZoCard()
        {
            sharedSettingsRepository.Write((ITelreZoSettings settings) => { settings.DownloadDriveCardClosedDateTime = DateTime.UtcNow; });

            // Same save-then-recompute order as the setup card, so the download card disappears at
            // once.
            ShowDownloadCard = ShouldShowDownloadDriveCard();
        }
    }
}
