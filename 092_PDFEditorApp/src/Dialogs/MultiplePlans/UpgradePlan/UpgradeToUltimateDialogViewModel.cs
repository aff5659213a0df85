/*
 * Backs the upgrade-to-ultimate dialog, and OnDialogOpened must run first. It copies the click
 * source, the flow data and the text flag from the parameters, and records the step-1 shown event.
 * The upgrade command then records the click, asks the upgrader to upgrade the subscription and
 * closes the dialog.
 */
using System.Collections.Generic;
using System.Windows.Input;

using QuareFen.Framework.Wpf.DialogService;

using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

using Prism.Commands;

namespace PDFEditorApp.Dialogs.MultiplePlans.UpgradePlan
{
    class UpgradeToUltimateDialogViewModel : DialogAware
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly IPdfExtraUpgrader upgrader;

        private GA4UserFlowData userFlowData;
        
        private string clickedBy;

        public UpgradeToUltimateDialogViewModel(IGA4Analytics ga4Analytics, IPdfExtraUpgrader upgrader)
        {
            this.ga4Analytics = ga4Analytics;
            this.upgrader = upgrader;

            UpgradeCommand = new DelegateCommand(Upgrade);
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            // Any other IDialogParameters type throws InvalidCastException here.
            var parameters = (UpgradeToUltimateDialogParameters)dialogParameters;
            clickedBy = parameters.ClickedBy;
            userFlowData = parameters.UserFlowData;
            ShowFeatureNotIncludedText = parameters.ShowFeatureNotIncludedText;
            this.ga4Analytics.TrackPremiumShownStep1(userFlowData, nameof(UpgradeToUltimateDialog), false);
        }

        /// <summary>
        /// Set once per opening and raises no change notification, so the view must read it after
        /// OnDialogOpened.
        /// </summary>
        public bool ShowFeatureNotIncludedText { get; private set; }

        /// <summary>
        /// Builds a new array of six localization keys on each read.
        /// </summary>
        public IEnumerable<string> Features => new[]
        {
            "UpgradeToUltimateFeatureConvert",
            "UpgradeToUltimateFeatureCreate",
            "UpgradeToUltimateFeatureRecognize",
            "CreateAndEditFormsFeature",
            "UpgradeToUltimateFeatureTelrezo",
            "UpgradeToUltimateFeatureMobileVersions"
        };

        public ICommand UpgradeCommand { get; }

        void Upgrade()
        {
            this.ga4Analytics.TrackPremiumClicked(userFlowData, false);
            upgrader.UpgradeSubscription(clickedBy, userFlowData);
            // Closes with a null result after the upgrade call returns.
            RaiseRequestClose(null);
        }
    }
}
