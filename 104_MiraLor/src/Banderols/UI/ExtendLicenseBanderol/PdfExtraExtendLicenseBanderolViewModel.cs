/*
 * Shows a banner about an expiring or expired license and opens the plans dialog when its button
 * is used. The constructor computes the title, button text and severity at once. It then
 * recomputes them whenever the main window is activated or trial availability changes, so the day
 * count stays current while the app stays open. OnClosed removes both handlers and records the
 * display in the banderol settings, using the day count from the last recompute as the per-day
 * bucket.
 */
using System;
using System.Windows;

using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using MiraLor.Settings;

using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.WinBack;

using Prism.Commands;
using MiraLor.DialogServices;
using MiraLor.Banderols.UI;

namespace PDFEditorApps.Banderols.ExtendLicenseBanderol
{
    public class PdfExtraExtendLicenseBanderolViewModel : BanderolViewModel
    {
        private readonly DateTime expirationDateTime;
        private readonly ITrialAvailability trialAvailability;
        private WinBackSeverity severity;
        private string banderolTitle;
        private string buttonText;
        /// <summary>
        /// Starts at int.MaxValue, but the constructor's UpdateBanderolData call replaces it before
        /// any save can read it.
        /// </summary>
        private int fullDaysLeft = int.MaxValue;

        public PdfExtraExtendLicenseBanderolViewModel(DateTime expirationDateTime,
            IDialogsService dialogService, ITrialAvailability trialAvailability)
        {
            this.trialAvailability = trialAvailability;
            this.expirationDateTime = expirationDateTime;
            UpdateBanderolData();

            ExtendLicenseCommand = new DelegateCommand(() =>
            {
                // The source name is built when the command runs, so the FreeTrial or NoTrial
                // suffix reflects trial availability at click time, not at construction.
                dialogService.ShowWpfMultiplePlansDialog(
                    "WinbackBanderol" + (trialAvailability.IsTrialAvailable ? "FreeTrial" : "NoTrial"),
                    new GA4UserFlowData("winback banderol", TriggeredBySource.auto));
            });

            // The window's event holds a reference to this instance until OnClosed removes this
            // handler and the trial handler.
            Application.Current.MainWindow.Activated += UpdateBanderolData;
            trialAvailability.TrialAvailabilityChanged += UpdateBanderolData;
        }

        public WinBackSeverity Severity
        {
            get => severity;
            private set => SetProperty(ref severity, value);
        }

        public string BanderolTitle
        {
            get => banderolTitle;
            private set => SetProperty(ref banderolTitle, value);
        }

        public string ButtonText
        {
            get => buttonText;
            private set => SetProperty(ref buttonText, value);
        }

        public System.Windows.Input.ICommand ExtendLicenseCommand { get; }

        public override void OnClosed()
        {
            Application.Current.MainWindow.Activated -= UpdateBanderolData;
            trialAvailability.TrialAvailabilityChanged -= UpdateBanderolData;

            SaveBanderolSettings();
        }

        private void SaveBanderolSettings()
        {
            OfficeSuiteConfiguration.Module.Open(settings =>
            {
                // The per-day counter resets only when the day count differs from the stored one.
                // For example, stored 3 and now 2 gives DisplayDay 2 and DisplayCountPerDay 0, and
                // after the increments below the per-day count is 1.
                if (settings.PDFExtraApp.WinBackSettings.BanderolSettings.DisplayDay != fullDaysLeft)
                {
                    // Set new day and zero the count per day since last update
                    settings.PDFExtraApp.WinBackSettings.BanderolSettings.DisplayDay = fullDaysLeft;
                    settings.PDFExtraApp.WinBackSettings.BanderolSettings.DisplayCountPerDay = 0;
                }

                // Increase banderol views count
                settings.PDFExtraApp.WinBackSettings.BanderolSettings.DisplayCount++;
                settings.PDFExtraApp.WinBackSettings.BanderolSettings.DisplayCountPerDay++;
            });
        }

        private void UpdateBanderolData(object sender, EventArgs args)
        {
            UpdateBanderolData();
        }

        private void UpdateBanderolData()
        {
            // DateTime subtraction ignores DateTime.Kind, so expirationDateTime must be a UTC time
            // for this difference to be right.
            double daysLeft = (expirationDateTime - DateTime.UtcNow).TotalDays;
            // The cast truncates toward zero: 2.7 days gives 2, 0.4 gives 0 and -1.5 gives -1.
            fullDaysLeft = (int)daysLeft;

            // Zero or negative time left counts as expired, and the button text then depends on
            // whether a trial is available.
            if (daysLeft <= 0)
            {
                if (trialAvailability.IsTrialAvailable)
                {
                    ButtonText = LocalizersRegistry.Localize("TrialFallbackStartTrialButtonText");
                    Severity = WinBackSeverity.LicenseExpired;
                }
                else
                {
                    ButtonText = LocalizersRegistry.Localize("SubscriptionExpiredDialogRenewButton");
                    Severity = WinBackSeverity.TrialExpired;
                }

                BanderolTitle = LocalizersRegistry.Localize("LicenseExpiredMessage");
            }
            else
            {
                ButtonText = LocalizersRegistry.Localize("ExtendLicenseBanderolButtonText");
                Severity = WinBackSeverity.AboutToExpire;
                // Less than one full day but still positive, such as 0.4, uses the message without
                // a number. Otherwise the whole days, such as 2 for 2.7, fill the localized
                // format.
                if (fullDaysLeft == 0)
                {
                    BanderolTitle = LocalizersRegistry.Localize("ExtendLicenseBanderolMessage");
                }
                else
                {
                    BanderolTitle = string.Format(LocalizersRegistry.Localize("ExtendLicenseBanderolMessage2"),
                        fullDaysLeft);
                }
            }
        }
    }
}
