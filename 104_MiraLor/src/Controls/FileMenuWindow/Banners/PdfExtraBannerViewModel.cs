/*
 * Controls a banner that offers PDF Extra. The banner is visible only when three conditions hold:
 * the configured number of days has passed since it was last closed, the current application mode
 * lacks PDF editing, and no PDF Extra installation is detected. Visibility is recomputed on
 * construction, each time the file menu opens, and whenever the mode's premium status changes.
 * Closing the banner or finishing a download stores the current UTC time in the banner settings,
 * which restarts the hide period.
 */
using MiraLor.AppMode;
using MiraLor.Installations;

using OfficeSuite.Settings;

using Prism.Commands;
using Prism.Mvvm;

using System;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Banners
{
    public class PdfExtraBannerViewModel : BindableBase
    {
        private readonly TimeSpan doNotDisplayPeriod;
        private readonly PdfExtraBannerSettings pdfExtraBannerSettings;
        private bool isBannerVisible;

        private readonly IApplicationMode applicationMode;
        private readonly InstallationChecker installationChecker;

        public PdfExtraBannerViewModel(IApplicationMode applicationMode, int daysBeforeRedisplay, IApplicationSettingsRepository applicationSettingsRepository)
        {
            // For example, a daysBeforeRedisplay of 7 keeps the banner hidden for seven days after
            // it is closed, while 0 lets the time condition pass on every check.
            doNotDisplayPeriod = TimeSpan.FromDays(daysBeforeRedisplay);

            this.applicationMode = applicationMode;
            pdfExtraBannerSettings = new PdfExtraBannerSettings(applicationSettingsRepository);
            installationChecker = new InstallationChecker(new MiraLor.Utils.QuarefenRegistries());

            CloseBannerCommand = new DelegateCommand(CloseBanner);
            DownloadCommand = new DelegateCommand(Download);

            IsBannerVisible = ShouldDisplayBanner();

            ((MSWindow)(object)EldaNix.CurrentMSApp.MainWindow).ShowHideFileMenu += PdfExtraBannerViewModel_ShowHideFileMenu;
            this.applicationMode.ModeChanged += ApplicationMode_ModeChanged;
        }

        public ICommand CloseBannerCommand { get; }
        public ICommand DownloadCommand { get; }

        public bool IsBannerVisible
        {
            get => isBannerVisible;
            private set => SetProperty(ref isBannerVisible, value);
        }

        private void Close()
        {
            // Stored in UTC and compared against DateTime.UtcNow in ShouldDisplayBanner, so the
            // hide period does not depend on the local time zone.
            pdfExtraBannerSettings.BannerClosedDateTime = DateTime.UtcNow;

            IsBannerVisible = false;
        }

        private void CloseBanner()
        {
            Close();
        }

        private bool ShouldDisplayBanner()
        {
            if (DateTime.UtcNow - pdfExtraBannerSettings.BannerClosedDateTime >= doNotDisplayPeriod &&
                !applicationMode.IsPdfEditingSupported &&
                !installationChecker.IsAnyPDFExtraInstalled())
            {
                return true;
            }
            return false;
        }

        private async void Download()
        {
            var triggeredBy = "PdfExtraBanner";
            var referrer = "PDF_Reader_Banner";
            var downloader = new PdfExtraDownloader(applicationMode);

            // Close waits until the downloader's task completes, so the banner hides only after
            // the download route has been started.
            await downloader.Download(triggeredBy, referrer);

            Close();
        }

        private void PdfExtraBannerViewModel_ShowHideFileMenu(object sender, bool fileMenuOpening)
        {
            if (fileMenuOpening)
            {
                IsBannerVisible = ShouldDisplayBanner();
            }
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Mode changes that keep IsPremium the same leave visibility as it was until the next
            // time the file menu opens.
            if (e.OldMode.IsPremium != e.NewMode.IsPremium)
            {
                IsBannerVisible = ShouldDisplayBanner();
            }
        }
    }
}
