/*
 * Holds the display data for one paid plan card, adding prices, highlight text and trial flags to
 * the name and feature cells kept by the base class.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public class PaidPlanViewModel : PlanViewModelBase
    {
        public PaidPlanViewModel(string inApp, bool isBestSeller,
            string planName, IEnumerable<FeatureSupport> features,
            string pricePerMonth, string pricePerMonthDiscounted,
            string fullPrice, string planType, bool isHighlighted,
            string highlightText, bool offersPdfBundle, int trialPeriod, bool isTrialAvailable, bool promoteAI)
            : base(planName, features)
        {
            InApp = inApp;
            IsBestSeller = isBestSeller;
            PricePerMonth = pricePerMonth;
            PricePerMonthDiscounted = pricePerMonthDiscounted;
            FullPrice = fullPrice;
            // Compares the price strings, so any textual difference counts as a discount. For
            // example, "4.99" and "3.99" give true, while identical strings give false.
            HasDiscount = PricePerMonthDiscounted != PricePerMonth;
            PlanType = planType;
            IsHighlighted = isHighlighted;
            HighlightText = highlightText;
            OffersPdfBundle = offersPdfBundle;
            PromoteAI = promoteAI;
            // Requires both a positive trial period and availability. For example, a period of 7
            // that is unavailable gives false, and so does a period of 0.
            HasTrial = trialPeriod > 0 & isTrialAvailable;
        }

        public string InApp { get; }

        public bool IsBestSeller { get; }

        public string PricePerMonth { get; }

        public string PricePerMonthDiscounted { get; }

        public string FullPrice { get; }

        public bool HasDiscount { get; }

        public string PlanType { get; }

        public bool IsHighlighted { get; }

        public string HighlightText { get; }

        public bool OffersPdfBundle { get; }

        public bool PromoteAI { get; }

        public bool HasTrial { get; }
    }
}
