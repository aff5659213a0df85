/*
 * Concrete one-off purchase step. It reads the account count and display name from the plan's
 * AdditionalInfo. On Continue it sends the one-off plan to the upgrader with the stored discount
 * code, then finishes the wizard.
 */
using MiraLor.Utils.Analytics;

using Prism.Commands;

using MiraLor.Controls.Dialogs;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.WebServices;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    class OneOffPlanViewModel : OneOffPlanViewModelBase
    {
        private readonly IPdfExtraUpgrader upgrader;
        private readonly string discountCode;

        public OneOffPlanViewModel(IStepTransition stepTransition, PdfExtraPlanInfo oneOff, IPdfExtraUpgrader upgrader, IGA4Analytics ga4Analytics, string clickedBy, GA4UserFlowData userFlowData, string discountCode) : base(stepTransition, oneOff, ga4Analytics, clickedBy, userFlowData)
        {
            this.upgrader = upgrader;
            this.discountCode = discountCode;
        }

        /// <summary>
        /// The constructor only accepts a PdfExtraPlanInfo, so this cast of OneOff holds.
        /// </summary>
        private AdditionalInfo AdditionalInfo => ((PdfExtraPlanInfo)OneOff).AdditionalInfo;

        public override int NumberOfAccounts => AdditionalInfo.NumberOfAccounts;

        public override string PlanDisplayName => AdditionalInfo.PlanDisplayName;
        
        protected override void Continue()
        {
            ga4Analytics.TrackPremiumClicked(userFlowData, OneOff.IsTrialAvailable);

            try
            {
                var planInfo = (PdfExtraPlanInfo)OneOff;
                // The last argument only says whether the plan covers any mobile device: a
                // DevicesMobile of 0 gives false, and 2 gives true.
                var redirectParams = new CartRedirectParams(AdditionalInfo.PurchaseProduct, planInfo.Plan.BillingPeriod, planInfo.TrialPeriod, planInfo.Currency.Code, planInfo.Plan.Price.Sell, 
                    AdditionalInfo.StorageInBytes,
                    AdditionalInfo.DevicesMobile > 0);

                upgrader.Upgrade(clickedBy, OneOff.InApp, isTrialAvailable: OneOff.IsTrialAvailable, discountCode, userFlowData, redirectParams);
            }
            catch
            {
                // ignore
            }
            finally
            {
                // Runs even when the upgrade throws, so the wizard always closes after Continue.
                stepTransition.Finish();
            }
        }
    }
}
