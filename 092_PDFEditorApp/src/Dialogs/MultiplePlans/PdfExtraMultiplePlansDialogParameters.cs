/*
 * Builds the five plan descriptions the multiple-plans wizard needs from pricing data, a map of
 * in-app ids and trial availability. It then carries them, together with the analytics and
 * navigation values, to the dialog. All work happens in the constructor, and every property is
 * read-only afterwards.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using System.Collections.Generic;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public class PdfExtraMultiplePlansDialogParameters : IDialogParameters
    {
        public PdfExtraMultiplePlansDialogParameters(PdfExtraPricingInfo pricingInfo, IDictionary<string, string> inApps, 
            ITrialAvailability trialAvailability, string clickedBy, GA4UserFlowData userFlowData, string firstStep, string discountCode)
        {
            // The in-app map must contain the keys yearly, ultimatePersonal, oneoff,
            // premiumTwoYears and premiumThreeYears. If any key is missing, the indexer throws
            // KeyNotFoundException.
            var yearlyInApp = inApps["yearly"];
            var ultimatePersonalInApp = inApps["ultimatePersonal"];
            // A plan that is absent from TrialAvailabilities leaves its flag false instead of
            // failing.
            trialAvailability.TrialAvailabilities.TryGetValue(yearlyInApp, out var isYearlyTrialAvailable);
            trialAvailability.TrialAvailabilities.TryGetValue(ultimatePersonalInApp, out var isUltimatePersonalTrialAvailable);

            Yearly = new PdfExtraPlanInfo(PdfExtraPricingPlan.yearly, pricingInfo.Yearly, yearlyInApp, isYearlyTrialAvailable, pricingInfo.Currency);
            UltimatePersonal = new PdfExtraPlanInfo(PdfExtraPricingPlan.ultimatePersonal, pricingInfo.UltimatePersonal, ultimatePersonalInApp, isUltimatePersonalTrialAvailable, pricingInfo.Currency);
            // Only the yearly and ultimate personal plans can offer a trial. The one-off plan and
            // both multi-year plans are always built with false, and all five plans share the same
            // currency.
            OneOff = new PdfExtraPlanInfo(PdfExtraPricingPlan.one_off, pricingInfo.OneOff, inApps["oneoff"], false, pricingInfo.Currency);
            PremiumTwoYears = new PdfExtraPlanInfo(PdfExtraPricingPlan.premiumTwoYears, pricingInfo.PremiumTwoYears, inApps["premiumTwoYears"], false, pricingInfo.Currency);
            PremiumThreeYears = new PdfExtraPlanInfo(PdfExtraPricingPlan.premiumThreeYears, pricingInfo.PremiumThreeYears, inApps["premiumThreeYears"], false, pricingInfo.Currency);
            
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
            FirstStep = firstStep;
            DiscountCode = discountCode;
        }

        public PdfExtraPlanInfo Yearly { get; }
        public PdfExtraPlanInfo PremiumTwoYears { get; }
        public PdfExtraPlanInfo PremiumThreeYears { get; }
        public PdfExtraPlanInfo OneOff { get; }
        public PdfExtraPlanInfo UltimatePersonal { get; }
        public string ClickedBy { get; }
        public string FirstStep { get; }
        public string DiscountCode { get; }
        public GA4UserFlowData UserFlowData { get; }
    }
}
