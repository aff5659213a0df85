/*
 * Drives a single wizard step that offers one plan as a free trial. The constructor records a
 * step-2 shown event and computes the trial end date in the user's UI language. ContinueCommand
 * records a click, builds cart redirect parameters from the plan and hands them to the upgrader,
 * then finishes the wizard whatever happened.
 */
using System.Globalization;
using System.Windows.Input;

using QuareFen.Core.Contracts.Interfaces;

using MiraLor.Controls.Dialogs;
using MiraLor.Localization;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;

using Prism.Commands;

namespace PDFEditorApp.Dialogs.MultiplePlans.Plans
{
    public class FreeTrialFallbackPlanViewModel : WizardStepViewModel
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly GA4UserFlowData userFlowData;
        private readonly IPdfExtraUpgrader upgrader;
        private readonly string discountCode;
        private readonly string clickedBy;

        public FreeTrialFallbackPlanViewModel(IStepTransition stepTransition, IPdfExtraPlanInfo plan, IPdfExtraUpgrader upgrader, IGA4Analytics ga4Analytics, string clickedBy, GA4UserFlowData userFlowData, string discountCode, IUILanguageStore languageStore) : base(stepTransition, null)
        {
            this.ga4Analytics = ga4Analytics;
            this.userFlowData = userFlowData;
            this.upgrader = upgrader;
            this.discountCode = discountCode;
            // Marks this dialog as the source, so a clickedBy of "Toolbar" becomes
            // "Toolbar.TrialOfferDialog".
            this.clickedBy = $"{clickedBy}.TrialOfferDialog";
            
            Plan = plan;

            ContinueCommand = new DelegateCommand(Continue);

            string langCode = languageStore.GetLanguage().LangCode;
            // Stored codes use an underscore, so "pt_BR" becomes "pt-BR" before
            // CreateSpecificCulture. A null or empty code falls back to the thread's UI culture.
            CultureInfo currentUiCulture = !string.IsNullOrEmpty(langCode)
                ? CultureInfo.CreateSpecificCulture(langCode.Replace('_', '-'))
                : Thread.CurrentThread.CurrentUICulture;
            // Adds TrialPeriod days to the local time. The "m" pattern then prints only the month
            // and day, in that culture.
            DateTime now = DateTime.Now.AddDays(Plan.TrialPeriod);
            TrialEndDate = now.ToString("m", (IFormatProvider)currentUiCulture);

            this.ga4Analytics.TrackPremiumShownStep2(userFlowData, screenName: "TrialOfferDialog",
                Plan.IsTrialAvailable);
        }

        public override string Id => null;

        public ICommand ContinueCommand { get; }

        public IPdfExtraPlanInfo Plan { get; }
        
        public string TrialEndDate { get; }

        private void Continue()
        {
            ga4Analytics.TrackPremiumClicked(userFlowData, Plan.IsTrialAvailable);

            try
            {
                // The cast fails if Plan is not a PdfExtraPlanInfo. That exception, like any
                // thrown by the upgrader, is swallowed by the catch below.
                var planInfo = (PdfExtraPlanInfo)Plan;
                var redirectParams = new CartRedirectParams(planInfo.AdditionalInfo.PurchaseProduct, planInfo.Plan.BillingPeriod, planInfo.TrialPeriod, planInfo.Currency.Code, planInfo.Plan.Price.Sell, 
                    planInfo.AdditionalInfo.StorageInBytes, 
                    planInfo.AdditionalInfo.DevicesMobile > 0);

                upgrader.Upgrade(clickedBy, Plan.InApp, isTrialAvailable: Plan.IsTrialAvailable, discountCode, userFlowData, redirectParams);
            }
            catch
            {
                // ignore
            }
            finally
            {
                // Runs in every case, so the wizard finishes even when the upgrade throws.
                stepTransition.Finish();
            }
        }
    }
}
