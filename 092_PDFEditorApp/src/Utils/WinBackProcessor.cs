/*
 * Turns the win-back availability flags into actions when called. If the banner is available it
 * builds a banner view model from the expiration date. If the dialog is available it shows the
 * win-back dialog right away. Both can happen in the same call, and the result tells the caller
 * what was done.
 */
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs;
using PDFEditorApp.InApps;

namespace PDFEditorApp.Utils
{
    public class WinBackProcessor
    {
        private readonly IAnalytics analytics;
        private readonly PdfEditorDialogService dialogService;
        private readonly IWinbackAvailability winbackAvailability;
        private readonly ITrialAvailability trialAvailability;

        public WinBackProcessor(
            IAnalytics analytics,
            PdfEditorDialogService dialogService,
            IWinbackAvailability winbackAvailability,
            ITrialAvailability trialAvailability)
        {
            this.analytics = analytics;
            this.dialogService = dialogService;
            this.winbackAvailability = winbackAvailability;
            this.trialAvailability = trialAvailability;
        }

        public WinBackResult ProcessWinBack()
        {
            var dialogShowed = false;
            // Stays null when no banner is available, so the result's Banderol is null in that
            // case.
            PdfExtraExtendLicenseBanderolViewModel banderol = null;
            if (winbackAvailability.BanderolAvailable)
            {
                banderol = new PdfExtraExtendLicenseBanderolViewModel(
                    winbackAvailability.ExpirationDateTime,
                    analytics,
                    dialogService,
                    trialAvailability);
            }

            if (winbackAvailability.DialogAvailable)
            {
                dialogService.ShowWinBackDialog();
                // Recorded so the caller knows a dialog has already been shown.
                dialogShowed = true;
            }

            return new WinBackResult(dialogShowed, banderol);
        }
    }

    /// <summary>
    /// Return value of ProcessWinBack: whether the dialog was shown and the banner view model,
    /// which may be null.
    /// </summary>
    public class WinBackResult
    {
        public WinBackResult(bool dialogShowed, PdfExtraExtendLicenseBanderolViewModel banderol)
        {
            DialogShowed = dialogShowed;
            Banderol = banderol;
        }

        public bool DialogShowed { get; }

        public PdfExtraExtendLicenseBanderolViewModel Banderol { get; }
    }
}
