/*
 * Bindable view model for one purchasable plan, built once from a Plan and flags supplied by the
 * caller. The constructor derives every display value up front: the button text, the billing
 * period, the monthly and full price strings, and an intro discount percentage. As a result, every
 * property except IsSelected is getter-only and fixed after construction.
 */
using System;
using Prism.Mvvm;
using MiraLor.WebServices;
using QuareFen.Constants.Monetization;
using QuareFen.Core;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class OfficeSuitePlanInfo : BindableBase
    {
        private bool isSelected;

        public OfficeSuitePlanInfo(Plan plan, string inApp, bool isTrialAvailable, bool hasDiscount, Currency currency, bool isBestValue)
        {
            this.Plan = plan;
            this.InApp = inApp;
            this.Price = plan.Price;
            this.TrialPeriod = plan.TrialPeriod;
            this.IsTrialAvailable = isTrialAvailable;
            this.HasDiscount = hasDiscount;
            this.Currency = currency;
            this.IsBestValue = isBestValue;
            this.AdditionalInfo = plan.AdditionalInfo;

            // With a trial, the button text embeds TrialPeriod in the start-trial string; without
            // one, it is the generic upgrade text.
            if (IsTrialAvailable)
            {
                UpgradeMessage = string.Format(SharedStrings.TrialDialogStartTrialButton, TrialPeriod);
            }
            else
            {
                UpgradeMessage = SharedStrings.UpgradeButtonText;
            }

            // The plan counts as multi-platform when it includes at least one mobile device.
            this.SupportMultiPlatform = AdditionalInfo.DevicesMobile > 0;

            BillingPeriod = BillingPeriodHelper.ToBillingPeriod(plan.BillingPeriod);
            IsOneOff = BillingPeriod == BillingPeriodUnit.OneOff;
            bool isBillingPeriodYearly = BillingPeriod == BillingPeriodUnit.Yearly;

            // Yearly plans show the discounted total and all others the discounted monthly price;
            // the full-price string follows the same split.
            PricePerMonthFormatted = isBillingPeriodYearly  ? plan.GetDiscountedPriceFormated() : plan.GetMontlyDiscountedPriceFormated();
            FullPricePerMonthFormatted = isBillingPeriodYearly ? plan.Price.FullPrice : plan.Price.PricePerMonth;

            PriceFormatted = plan.GetDiscountedPriceFormated();

            // An intro price counts as present only when its formatted text is non-empty.
            HasIntroPrice = !String.IsNullOrEmpty(plan.Price.IntroPriceFormatted);
            if (HasIntroPrice)
            {
                try
                {
                    // For example, Full 40 and IntroPrice 35 give 12.5, which Math.Round turns
                    // into 12 by rounding to even. A Full of zero makes the decimal division
                    // throw; any exception is swallowed, and IntroPriceDiscount stays 0.
                    decimal discount = (this.Price.Full - this.Price.IntroPrice.Value) / this.Price.Full * 100;
                    this.IntroPriceDiscount = (int)Math.Round(discount, 0);
                }
                catch { }
            }

        }

        public Plan Plan { get; }
        public string InApp { get; }
        public Price Price { get; }
        public int TrialPeriod { get; }
        public Boolean IsTrialAvailable { get; }

        public bool HasDiscount { get; }

        public bool HasIntroPrice { get; }

        public Currency Currency { get; }

        public bool IsBestValue { get; }

        public bool IsOneOff { get; }

        public string UpgradeMessage { get; }
        public AdditionalInfo AdditionalInfo { get; }
        public bool SupportMultiPlatform { get; }
        public string PricePerMonthFormatted { get; }
        public string FullPricePerMonthFormatted { get; }
        public string PriceFormatted { get; }
        public int IntroPriceDiscount { get; }
        public BillingPeriodUnit BillingPeriod { get; }

        /// <summary>
        /// The only mutable property; SetProperty raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
