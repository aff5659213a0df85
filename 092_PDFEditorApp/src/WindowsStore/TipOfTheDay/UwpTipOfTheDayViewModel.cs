/*
 * View model for the Store tip-of-the-day window. When built, it records a premium-hint-shown
 * event keyed by the tip id, with Banner as the source. Its upgrade command closes the window,
 * records the click with the time since construction, and opens the Store go-premium dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.DialogServices;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Prism.Mvvm;
using PDFEditorApp.Dialogs;
using OfficeSuite.Localization;
using PDFEditorApp.WindowsStore.GoPremium;

namespace PDFEditorApp.WindowsStore.TipOfTheDay
{
    public class UwpTipOfTheDayViewModel : BindableBase
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly GA4UserFlowData userFlowData;

        private bool performClose;
        private readonly DateTime timeOfCreationUtc = DateTime.UtcNow;

        public UwpTipOfTheDayViewModel(TipOfTheDayViewModel tipOfTheDay, IGA4Analytics ga4Analytics, bool isTrialAvailable)
        {
            IsTrialAvailable = isTrialAvailable;
            TipOfTheDay = tipOfTheDay;
            // Localized once here, so a later language change does not update it.
            TrialMessage = LocalizersRegistry.Localize("Start7DaysTrialFormalForm");

            this.ga4Analytics = ga4Analytics;
            userFlowData = new GA4UserFlowData(TipOfTheDay.Id, TriggeredBySource.Banner);
            ga4Analytics.TrackPremiumHintShown(userFlowData, IsTrialAvailable);
        }

        public bool PerformClose
        {
            get => performClose;
            private set => SetProperty(ref performClose, value);
        }

        public TipOfTheDayViewModel TipOfTheDay { get; }

        public bool IsTrialAvailable { get; }
        public string TrialMessage { get; }

        /// <summary>
        /// A new command is built on each read.
        /// </summary>
        public ICommand UpgradeCommand => new DelegateCommand(Continue);

        private void Continue()
        {
            // Same order as the locked-feature prompt: close, track, then open the go-premium
            // dialog with the same flow data.
            PerformClose = true;
            ga4Analytics.TrackPremiumHintClicked(userFlowData, IsTrialAvailable, timeOfCreationUtc.SinceUtcNow());
            new PdfEditorDialogService().ShowUwpGoPremiumDialog(new UwpPdfExtraGoPremiumParameters(TipOfTheDay.Id, userFlowData));
        }
    }
}
