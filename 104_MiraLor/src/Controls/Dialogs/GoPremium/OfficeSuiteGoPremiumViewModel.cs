/*
 * Drives a premium comparison dialog. On creation it loads the feature list and reports the hint
 * as shown. On upgrade it reports the click with the time since creation, asks the view to close
 * and opens the upgrade offer dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.DialogServices;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Controls.Dialogs.GoPremium;
using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs.GoPremium
{
    public class OfficeSuiteGoPremiumViewModel : BindableBase
    {
        private readonly IDialogsService dialogsService;
        private readonly IGA4Analytics ga4Analytics;
        private DateTime timeOfCreationUtc;
        private TriggeredBySource triggeredBy;

        private bool performClose;
        private GA4UserFlowData userFlowData;

        public OfficeSuiteGoPremiumViewModel(IDialogsService dialogsService, IGeneralPremiumFeatures goPremiumFeatures, IGA4Analytics ga4Analytics, TriggeredBySource triggeredBy)
        {
            this.dialogsService = dialogsService;
            this.ga4Analytics = ga4Analytics;
            this.triggeredBy = triggeredBy;

            timeOfCreationUtc = DateTime.UtcNow;

            // The flow data names the screen "Comparison table" and is reused for both the shown
            // and clicked events.
            userFlowData = new GA4UserFlowData("Comparison table", triggeredBy);
            Features = goPremiumFeatures.GetFeatures();
            ga4Analytics.TrackPremiumHintShown(userFlowData, false);
            IsUpgradeColorGreen = EldaNix.CurrentMSApp.UpgradeButtonVM.IsUpgradeColorGreen;
            InitCommands();
        }

        public ICommand UpgradeNowCommand { get; private set; }

        public ICommand ExplicitCloseCommand { get; private set; }

        public IEnumerable<FeatureViewModel> Features { get; private set; }

        public bool IsUpgradeColorGreen { get; }

        public bool PerformClose
        {
            get => performClose;
            // SetProperty raises PropertyChanged only when the value actually changes.
            protected set => SetProperty(ref performClose, value);
        }

        private void InitCommands()
        {
            UpgradeNowCommand = new DelegateCommand(UpgradeNow);
        }

        private async void UpgradeNow()
        {
            TimeSpan sinceCreation = timeOfCreationUtc.SinceUtcNow();
            ga4Analytics.TrackPremiumHintClicked(userFlowData, false, sinceCreation);
            // Set before the offer dialog is awaited, so it is already true even if showing the
            // offer fails.
            PerformClose = true;
            try
            {
                // Example: a triggeredBy whose text is "Menu" gives "Go Premium.Menu".
                string clickedBy = $"Go Premium.{triggeredBy}";
                await dialogsService.ShowWpfUpgradeOfferDialog(false, clickedBy, userFlowData);
            }
            catch
            {
                // Any exception from the offer dialog shows a generic error dialog instead of
                // escaping this async void handler.
                new GenericErrorDialog().ShowDialog();
            }
        }
    }
}
