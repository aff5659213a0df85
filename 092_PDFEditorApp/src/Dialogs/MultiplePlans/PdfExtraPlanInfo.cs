/*
 * Turns a pricing plan into the price figures shown for it, choosing between an introductory-price
 * discount and the plan's own discount. It can optionally tag the plan with an id, an in-app id
 * and a trial flag.
 */
using MiraLor.WebServices;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using System;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public class PdfExtraPlanInfo : IPdfExtraPlanInfo
    {
        public PdfExtraPlanInfo(Plan plan, Currency currency)
        {
            var price = plan.Price;

            if (price.IntroPrice.HasValue)
            {
                // With decimal amounts, an intro price of 30 against a full price of 40 gives 100
                // - 75 = 25, which is stored as "25" with the discount type percent.
                var value = Math.Round(new decimal(100) - price.IntroPrice.Value / price.Full * 100).ToString();
                Price = new PdfExtraPlanPrice(price.PricePerMonth, price.FullPrice, price.IntroPriceMonthlyFormatted, price.IntroPriceFormatted, value, "percent");
            }
            else
            {
                // Without an intro price, the plan's own discounted prices, discount value and
                // discount type are used unchanged.
                Price = new PdfExtraPlanPrice(price.PricePerMonth, price.FullPrice, price.PricePerMonthWithDiscount, price.FullPriceWithDiscount, price.Discount, price.DiscountType);
            }

            TrialPeriod = plan.TrialPeriod;
            Currency = currency;
            Plan = plan;
        }

        /// <summary>
        /// Runs the first constructor first. Only this constructor sets Id, InApp, IsTrialAvailable
        /// and AdditionalInfo, which otherwise keep their defaults.
        /// </summary>
        public PdfExtraPlanInfo(PdfExtraPricingPlan id, Plan plan, string inApp, bool isTrialAvailable, Currency currency) : this(plan, currency)
        {
            Id = id;
            InApp = inApp;
            IsTrialAvailable = isTrialAvailable;
            AdditionalInfo = plan.AdditionalInfo;
        }

        public PdfExtraPricingPlan Id { get; }
        public PdfExtraPlanPrice Price { get; }
        public int TrialPeriod { get; }
        public string InApp { get; }
        public bool IsTrialAvailable { get; }
        public AdditionalInfo AdditionalInfo { get; }
        public Currency Currency { get; }
        public Plan Plan { get; }
    }
}
