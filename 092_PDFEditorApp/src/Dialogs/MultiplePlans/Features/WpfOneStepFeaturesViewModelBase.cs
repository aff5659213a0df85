/*
 * Adds the WPF purchase path to the plan-table step. Continue reports the click and finishes the
 * wizard step before the upgrader runs, and it checks the application mode once the upgrade
 * completes. If the app is still free at that point, the overridable fallback offer is shown.
 * Closing the wizard explicitly also shows that offer, and in this class the offer does nothing.
 */
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.MultiplePlans.Features
{
    public abstract class WpfOneStepFeaturesViewModelBase : OneStepFeaturesViewModelBase
    {
        private readonly IPdfExtraUpgrader upgrader;
        /// <summary>
        /// Forwarded unchanged to the upgrader on every Continue.
        /// </summary>
        private readonly string discountCode;

        public WpfOneStepFeaturesViewModelBase(
            IStepTransition stepTransition,
            IGeneralPremiumFeatures generalPremiumFeatures,
            PdfExtraPlanInfo ultimate,
            PdfExtraPlanInfo premium,
            IPdfExtraUpgrader upgrader,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4analytics,
            ILogger logger,
            string clickedBy,
            GA4UserFlowData userFlowData,
            string discountCode)
            : base(stepTransition, generalPremiumFeatures, ultimate, premium, trialAvailability, ga4analytics, logger, clickedBy, userFlowData)
        {
            this.upgrader = upgrader;
            this.discountCode = discountCode;
        }

        protected override async Task Continue()
        {
            // The local combines the global trial flag with the selected plan's flag, so the
            // analytics event and the upgrader get the same effective value.
            var isTrialAvailable = this.isTrialAvailable && SelectedPlan.IsTrialAvailable;
            ga4Analytics.TrackPremiumClicked(userFlowData, isTrialAvailable);
            // The wizard step is finished before the upgrade starts rather than after it.
            stepTransition.Finish();

            await upgrader.Upgrade(
                clickedBy,
               SelectedPlan.InApp,
                isTrialAvailable, discountCode, userFlowData);

            // Checked only after the upgrade completes, so a purchase that switched the app out of
            // free mode skips the fallback.
            if (BrivoVia.Instance.ApplicationMode.IsFree)
            {
                ShowFallBackOffer();
            }
        }

        /// <summary>
        /// No-op by default; derived classes provide the actual fallback offer.
        /// </summary>
        protected virtual void ShowFallBackOffer()
        {
        }

        public override void OnWizardExplicitClose()
        {
            ShowFallBackOffer();
        }
    }
}
