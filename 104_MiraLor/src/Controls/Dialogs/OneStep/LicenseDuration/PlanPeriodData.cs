/*
 * Holds the display text and selection state of one intro-priced plan period. The constructor
 * turns the period unit and count into a localized period message and a billed-price message, so
 * an unsupported unit makes construction throw. IsSelected raises change notification through
 * BindableBase, while IsHighlighted is a plain property.
 */
using MiraLor.Controls.Dialogs.OneStep.Upsell;
using OfficeSuite.Localization;
using Prism.Mvvm;
using System;

namespace MiraLor.Controls.Dialogs.OneStep.LicenseDuration
{
    public class PlanPeriodData: BindableBase
    {
        /// <summary>
        /// Units are compared case-insensitively. The one-off variants share the wording of their
        /// yearly or monthly counterparts.
        /// </summary>
        private const string YearlyIntroPricePeriod = "yearly";
        private const string OneOffYearlyIntroPricePeriod = "oneoff-years";
        private const string MonthlyIntroPricePeriod = "monthly";
        private const string OneOffIntroPricePeriod = "oneoff";

        private bool isSelected;

        public PlanPeriodData(string inApp, string introPricePeriodUnit, int introPricePeriodCount, string pricePerMonth, string fullPrice, bool hasTrial)
        {
            InApp = inApp;
            PeriodMessage = GetPeriodMessage(introPricePeriodUnit, introPricePeriodCount);
            PricePerMonth = pricePerMonth;
            HasTrial = hasTrial;
            FullPriceMessage = GetFullPriceMessage(introPricePeriodUnit, introPricePeriodCount, fullPrice);
        }

        public string InApp { get; }
        public string PeriodMessage { get; }
        public string PricePerMonth { get; }  // Discounted intro price
        public bool HasTrial { get; }
        public string FullPriceMessage { get; }
        public bool IsHighlighted { get; set; }
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Example: unit "Yearly" with count 2 formats the yearly subscription text with 2. A null
        /// unit throws on the Equals call, and any other unit throws InvalidOperationException.
        /// </summary>
        private string GetPeriodMessage (string introPricePeriodUnit, int introPricePeriodCount)
        {
            if (introPricePeriodUnit.Equals(YearlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase) ||
                introPricePeriodUnit.Equals(OneOffYearlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase))
            {
                return string.Format (LocalizersRegistry.Localize("LicenseDurationYearlySubscription"), introPricePeriodCount);
            }
            else if (introPricePeriodUnit.Equals(MonthlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase) ||
                     introPricePeriodUnit.Equals(OneOffIntroPricePeriod, StringComparison.OrdinalIgnoreCase))
            {
                return string.Format (LocalizersRegistry.Localize("LicenseDurationMonthlySubscription"), introPricePeriodCount);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private string GetFullPriceMessage(string introPricePeriodUnit, int introPricePeriodCount, string fullPrice)
        {
            if (introPricePeriodUnit.Equals(YearlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase) || 
                introPricePeriodUnit.Equals(OneOffYearlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase))
            {
                // Counts of 0 or 1 use the one-year text. Example: count 3 formats the many-years
                // text with the full price as the first argument and 3 as the second.
                if (introPricePeriodCount <= 1)
                {
                    return string.Format(LocalizersRegistry.Localize("LicenseDurationBilledForOneYear"), fullPrice, introPricePeriodCount);
                }
                return string.Format(LocalizersRegistry.Localize("LicenseDurationBilledForManyYears"), fullPrice, introPricePeriodCount);
            }
            else if (introPricePeriodUnit.Equals(MonthlyIntroPricePeriod, StringComparison.OrdinalIgnoreCase) || 
                     introPricePeriodUnit.Equals(OneOffIntroPricePeriod, StringComparison.OrdinalIgnoreCase))
            {
                // Months split the same way: 1 or less picks the one-month text, and larger counts
                // pick the many-months text.
                if (introPricePeriodCount <= 1)
                {
                    return string.Format(LocalizersRegistry.Localize("LicenseDurationBilledForOneMonth"), fullPrice, introPricePeriodCount);
                }
                return string.Format(LocalizersRegistry.Localize("LicenseDurationBilledForManyMonths"), fullPrice, introPricePeriodCount);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
