/*
 * Prepares what the one-off fallback step shows from a FallbackInfo: the fallback plan and
 * currency, six localized plan-detail rows, and whether mobile devices are included. The user flow
 * data, fallback in-app identifier and discount code go to the base class. OneOffFalbackViewModel
 * reads FallbackPlan and Currency to build cart parameters, and reads ScreenName for analytics.
 */
using MiraLor.Controls.Dialogs.OneStep.SelectPlan;
using MiraLor.Controls.Dialogs.OneStep.TrialFallback;
using MiraLor.WebServices;
using System.Collections.Generic;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.OneStep.OneOffFallback
{
    public class OneOffFallbackData : FallbackDataBase
    {
        public OneOffFallbackData(FallbackInfo fallbackInfo, GA4UserFlowData userFlowData) : base(userFlowData, fallbackInfo.FallbackInApp, fallbackInfo.FallbackDiscountCode)
        {
            FallbackPlan = fallbackInfo.Plan;
            Currency = fallbackInfo.Currency;
            // Rows are in display order, and only the last one, the one-off row, is highlighted.
            // The storage row formats the plan's StorageInBytes with ToKBytesString.
            PlanDetails = new List<OneOffFallbackPlanDetail>
            {
                new OneOffFallbackPlanDetail(LocalizersRegistry.Localize("OneStepFallbackPlanDetailOfficeApps")),
                new OneOffFallbackPlanDetail(LocalizersRegistry.Localize("OneStepFallbackPlanDetailAnnotateExport")),
                new OneOffFallbackPlanDetail(LocalizersRegistry.Localize("OneStepFallbackPlanDetailEmailCalendar")),
                new OneOffFallbackPlanDetail(string.Format(LocalizersRegistry.Localize("OneStepFallbackPlanDetailCloudStorage"),
                    FallbackPlan.AdditionalInfo.StorageInBytes.ToKBytesString())),
                new OneOffFallbackPlanDetail(LocalizersRegistry.Localize("OneStepFallbackPlanDetailCommercialUse")),
                new OneOffFallbackPlanDetail(LocalizersRegistry.Localize("OneStepFallbackPlanDetailOneOff"), true)
            };
            // True when the plan includes at least one mobile device.
            SupportMultiPlatform = FallbackPlan.AdditionalInfo.DevicesMobile > 0;
        }

        public override string ScreenName => "fallback-oneoff";

        public Plan FallbackPlan { get; }
        public Currency Currency { get; }
        public IEnumerable<OneOffFallbackPlanDetail> PlanDetails { get; }
        public bool SupportMultiPlatform { get; }
    }

    /// <summary>
    /// One text row of the fallback plan list, with an optional highlight.
    /// </summary>
    public class OneOffFallbackPlanDetail
    {
        public OneOffFallbackPlanDetail(string description, bool isHighlighted)
        {
            Description = description;
            IsHighlighted = isHighlighted;
        }

        /// <summary>
        /// Convenience overload for a plain row, with IsHighlighted false.
        /// </summary>
        public OneOffFallbackPlanDetail(string description) : this(description, false)
        {
        }

        public string Description { get; }
        public bool IsHighlighted { get; }
    }
}
