/*
 * Step view model for the subscription-expired screen. It reuses UwpFeaturesViewModelBase with
 * fixed analytics values. It also adds one command that ends the wizard and opens the
 * activate-with-key dialog.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using OfficeSuite.Localization;
using Prism.Commands;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.WindowsStore.GoPremium;
using System.Windows.Input;

namespace PDFEditorApp.WindowsStore.SubscriptionExpired
{
    class UwpSubscriptionExpiredViewModel : UwpFeaturesViewModelBase
    {
        /// <summary>
        /// The click source GoPremiumExpired, the Comparison table flow data with source
        /// ComparisonTable, and the name format Go Premium.{0} are fixed here; callers choose only
        /// the services and plans.
        /// </summary>
        public UwpSubscriptionExpiredViewModel(IStepTransition stepTransition, IGeneralPremiumFeatures generalPremiumFeatures, IPdfExtraPlanInfo ultimate, IPdfExtraPlanInfo premium, IPdfExtraPlanInfo oneOff, ITrialAvailability trialAvailability, IGA4Analytics ga4Analytics, ILogger logger, UwpUpgrader upgrader, ITagManagerBoolProvider tagManagerBoolProvider)
            : base(stepTransition, generalPremiumFeatures, ultimate, premium, oneOff, trialAvailability, ga4Analytics, logger, "GoPremiumExpired", new GA4UserFlowData("Comparison table", TriggeredBySource.ComparisonTable), upgrader, "Go Premium.{0}", tagManagerBoolProvider)
        {
        }

        /// <summary>
        /// Must equal the step id the wizard uses to create this step.
        /// </summary>
        public override string Id => "SubscriptionExpired";

        public ICommand ActivateCommand => new DelegateCommand(GoToActivate);

        private void GoToActivate()
        {
            // The wizard is finished before the activate dialog opens, and clickedBy is passed on
            // as that dialog's source.
            stepTransition.Finish();
            new PdfEditorDialogService().ShowActivateWithKeyDialog(new ActivateKeyDialogParameters(clickedBy));
        }
    }
}
