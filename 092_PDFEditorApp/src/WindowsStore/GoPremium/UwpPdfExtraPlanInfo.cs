/*
 * Turns a Store product into the pricing and trial details a plan card shows. A one-off plan keeps
 * the Store's single formatted price. A subscription treats its recurrence price as yearly and
 * derives a per-month figure. With a discount percentage, it also derives a raised reference
 * price. Price strings are parsed and reformatted with a currency-aware formatter, and any parse
 * failure or exception falls back to the unconverted input string. Trial data comes from the
 * product's first SKU, and the trial length is also converted to an approximate number of days.
 */
using System;
using System.Linq;
using MiraLor.WindowsStore;
using OfficeSuite.BrivoVia.Data;
using Windows.Services.Store;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public class UwpPdfExtraPlanInfo : IPdfExtraPlanInfo
    {
        public UwpPdfExtraPlanInfo(PdfExtraPricingPlan id, StoreProduct storeProduct, int? fakeDiscountPercentage = null)
        {
            InApp = storeProduct.InAppOfferToken;
            Id = id;

            if (Id == PdfExtraPricingPlan.one_off)
            {
                Price = new PdfExtraPlanPrice(storeProduct.Price.FormattedPrice);
            }
            else
            {
                var initialPlan = storeProduct.Price.FormattedRecurrencePrice;
                var cheapPlan = CalculatePricePerMonth(initialPlan, storeProduct.Price.CurrencyCode);
                if (fakeDiscountPercentage != null)
                {
                    var expensivePrice = CalculateExpensivePrice(cheapPlan, storeProduct.Price.CurrencyCode, fakeDiscountPercentage.Value);
                    Price = new PdfExtraPlanPrice(expensivePrice, initialPlan, cheapPlan, initialPlan, fakeDiscountPercentage.ToString(), "percent");
                }
                else
                {
                    Price = new PdfExtraPlanPrice(initialPlan, cheapPlan);
                }
            }

            // The product must have at least one SKU, since First throws on an empty sequence.
            var sku = storeProduct.Skus.First();
            IsTrialAvailable = sku.HasTrial();
            TrialDurationMicrosoftStore = sku.GetTrialPeriodUnit();
            TrialPeriodMicrosoftStore = sku.GetTrialPeriod();
            TrialPeriod = CalculateTrialPeriodInDays(TrialDurationMicrosoftStore, (int)TrialPeriodMicrosoftStore);
        }

        private static string CalculatePricePerMonth(string pricePerYear, string currencyCode)
        {
            var pricePerMonth = pricePerYear;
            try
            {
                var priceFormater = new PriceFormater(currencyCode);
                if (priceFormater.TryParse(pricePerYear, out var price))
                {
                    // The monthly value is rounded down to cents. For example, 59.99 a year gives
                    // 59.99 / 12 = 4.9991; times 100 that is 499.91, floored to 499, so 4.99.
                    var cheapPrice = Math.Floor(price / 12d * 100) / 100;
                    pricePerMonth = priceFormater.FormatDouble(cheapPrice);
                }
            }
            catch
            {
            }
            return pricePerMonth;
        }

        private static string CalculateExpensivePrice(string cheapPrice, string currencyCode, double discountPercentage)
        {
            var expensivePrice = cheapPrice;
            try
            {
                var priceFormater = new PriceFormater(currencyCode);
                if (priceFormater.TryParse(cheapPrice, out var cheapPriceVal))
                {
                    // This raises the monthly price so that taking the given discount off brings
                    // it back down. With 4.99 and 47, percent is 47 / 53 = 0.8868, and the result
                    // is 4.99 + 4.99 * 0.8868 = about 9.415, the same as 4.99 / 0.53.
                    double percent = (discountPercentage) / (100 - discountPercentage);
                    double expensivePriceVal = cheapPriceVal * percent + cheapPriceVal;
                    expensivePrice = priceFormater.FormatDouble(expensivePriceVal);
                }
            }
            catch
            {
            }
            return expensivePrice;
        }

        public PdfExtraPricingPlan Id { get; }
        public string InApp { get; }
        public PdfExtraPlanPrice Price { get; }
        public bool IsTrialAvailable { get; }
        public StoreDurationUnit TrialDurationMicrosoftStore { get; }
        public uint TrialPeriodMicrosoftStore { get; }
        public int TrialPeriod { get; }

        private static int CalculateTrialPeriodInDays(StoreDurationUnit durationUnit, int trialPeriod)
        {
            switch (durationUnit)
            {
                case StoreDurationUnit.Week:
                    return trialPeriod * 7;
                case StoreDurationUnit.Month:
                    // Months count as 30 days and weeks as 7, so 2 weeks give 14. Any other unit,
                    // days included, returns the count unchanged.
                    return trialPeriod * 30;
                default:
                    return trialPeriod;
            }
        }
    }
}
