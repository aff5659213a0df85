/*
 * View model for the features step of the Store go-premium flow. It adds no behaviour of its own.
 * Every argument, including the three plan infos, the upgrader, the click source and the
 * analytics-name format, goes unchanged to UwpFeaturesViewModelBase, which holds the step's logic.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using MiraLor.TagManager.Providers;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    class UwpFeaturesViewModel : UwpFeaturesViewModelBase
    {
        /// <summary>
        /// Argument order matters here. The ultimate, premium and one-off plans are all
        /// IPdfExtraPlanInfo, so swapping two of them would still compile but would give the base
        /// the wrong plans.
        /// </summary>
        public UwpFeaturesViewModel(
            IStepTransition stepTransition,
            IGeneralPremiumFeatures generalPremiumFeatures,
            IPdfExtraPlanInfo ultimate,
            IPdfExtraPlanInfo premium,
            IPdfExtraPlanInfo oneOff,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4Analytics,
            QuareFen.Core.Contracts.Interfaces.ILogger logger,
            string clickedBy,
            GA4UserFlowData userFlowData,
            UwpUpgrader upgrader,
            string dialogTypeFormat,
            ITagManagerBoolProvider tagManagerBoolProvider)
            : base(
                stepTransition, 
                generalPremiumFeatures, 
                ultimate, 
                premium, 
                oneOff, 
                trialAvailability, 
                ga4Analytics,
                logger, 
                clickedBy,
                userFlowData, 
                upgrader, 
                dialogTypeFormat,
                tagManagerBoolProvider)
        {
        }
    }
}
