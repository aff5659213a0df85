/*
 * View model behind the trial offer window. The constructor records the creation time, reports to
 * analytics that the hint was shown, and fills the read-only texts, colour flag and feature list
 * the view binds to. StartTrialCommand runs StartTrial, which reports the click along with the
 * time spent since construction. It then sets PerformClose and opens the upgrade offer dialog
 * through the dialogs service, showing a generic error dialog if that call fails.
 */
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.DialogServices;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.Trial
{
    public class OfficeSuiteTrialViewModel : Prism.Mvvm.BindableBase
    {
        #region Fields
        private readonly IDialogsService dialogsService;
        private readonly IGA4Analytics ga4Analytics;
        /// <summary>
        /// Captured once in the constructor; StartTrial measures from it how long the user looked
        /// at the offer before clicking.
        /// </summary>
        private readonly DateTime timeOfCreationUtc;
        private readonly TriggeredBySource triggeredBy;

        private bool performClose;
        /// <summary>
        /// The same flow data object goes with the shown and clicked events and is handed on to the
        /// upgrade offer dialog.
        /// </summary>
        private readonly GA4UserFlowData userFlowData;
        #endregion Fields

        #region Constructors
        public OfficeSuiteTrialViewModel(
            IDialogsService dialogsService, 
            IGeneralPremiumFeatures goPremiumFeatures,
            IGA4Analytics ga4Analytics, 
            TriggeredBySource triggeredBy, int trialPeriod)
        {
            this.dialogsService = dialogsService;
            this.ga4Analytics = ga4Analytics;
            this.timeOfCreationUtc = DateTime.UtcNow;
            this.triggeredBy = triggeredBy;

            userFlowData = new GA4UserFlowData("Comparison table", triggeredBy);
            ga4Analytics.TrackPremiumHintShown(userFlowData, true);

            IsUpgradeColorGreen = EldaNix.CurrentMSApp.UpgradeButtonVM.IsUpgradeColorGreen;

            // The trial length fills the single placeholder of each localized template, so a
            // trialPeriod of 7 puts 7 in place of {0}.
            UpgradeActionText = string.Format(LocalizersRegistry.Localize("TrialDialogStartTrialButton"), trialPeriod);
            StartTrialTitle = string.Format(LocalizersRegistry.Localize("StartTrialTitle"), trialPeriod);

            Features = goPremiumFeatures.GetFeatures();

            InitCommands();
        }

        private void InitCommands()
        {
            StartTrialCommand = new DelegateCommand(StartTrial);
        }
        #endregion Constructors

        #region Properties
        public ICommand StartTrialCommand { get; private set; }
        public IEnumerable<FeatureViewModel> Features { get; private set; }
        public string StartTrialTitle { get; }
        public bool IsUpgradeColorGreen { get; }
        public string UpgradeActionText { get; }

        public bool PerformClose
        {
            get => performClose;
            protected set => SetProperty(ref performClose, value);
        }
        #endregion Properties

        #region Methods
        private async void StartTrial()
        {
            var spentTime = timeOfCreationUtc.SinceUtcNow();
            ga4Analytics.TrackPremiumHintClicked(userFlowData, true, spentTime);

            // Set before the upgrade offer is awaited, so PropertyChanged for it is raised before
            // that dialog opens.
            PerformClose = true;

            try
            {
                // The enum value's name is appended after the dot, so each trigger source yields
                // its own placement string.
                var placement = $"Go Premium Trial.{triggeredBy}";

                await dialogsService.ShowWpfUpgradeOfferDialog(false, placement, userFlowData);

            }
            catch
            {
                new MultiplePlans.GenericErrorDialog().ShowDialog();
            }
        }
        #endregion Methods
    }
}
