/*
 * Loads PayPro prices for a set of in-app items and turns them into display-ready PayProPlan
 * objects keyed by in-app item. GetPlans first asks the backend for per-item info.
 * GetProductPricings then sends one pricing request that lists each item's PayPro product id at
 * quantity 1. Finally, each item is matched to its priced product and its prices are formatted
 * with FormatPrice. A BadResponseException from either backend call results in an empty
 * dictionary, while a PayPro error inside the pricing response is only logged.
 */
using QuareFen.Logging;
using MiraLor.WebServices;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.PayPro;
using OfficeSuite.BrivoVia.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PayPro
{
    public class PayProCheckoutService : IPayProCheckoutService
    {
        private readonly IBrivoVia brivoVia;

        public PayProCheckoutService(IBrivoVia brivoVia)
        {
            this.brivoVia = brivoVia;
        }

        public async Task<Dictionary<string, PayProPlan>> GetPlans(IEnumerable<string> inApps, string language)
        {
            var plans = new Dictionary<string, PayProPlan>();
            try
            {
                var pricinginfo = await brivoVia.GetPayProPricingInfo(inApps, CancellationToken.None);
                var productPricing = await GetProductPricings(language, pricinginfo.InfoPerInApp);
                var pricingInfo = productPricing.Pricing;
                // When the response has no Pricing, no plans are built, but the PayPro error below
                // is still checked and logged.
                if (pricingInfo != null)
                {
                    foreach (var (key, inAppinfo) in pricinginfo.InfoPerInApp.Select(i => (i.Key, i.Value)))
                    {
                        // Products are matched by PayPro product id. An item with no matching
                        // priced product makes First throw InvalidOperationException, which is not
                        // caught here.
                        var validProductPricing = pricingInfo.ProductPricings.First(p => p.ProductId == inAppinfo.PayProProductID);

                        // The trial period arrives in milliseconds and is truncated to whole days,
                        // so 1209600000 gives 14. The monthly price divides the undiscounted price
                        // by 12 and floors it to cents: 59.99 / 12 = 4.9991… becomes 4.99. The
                        // discounted price is the raw value followed by the currency code and does
                        // not go through FormatPrice.
                        plans.Add(key, new PayProPlan
                        {
                            PayProInAppId = validProductPricing.ProductId,
                            TrialPeriod = (int)TimeSpan.FromMilliseconds(inAppinfo.TrialPeriod).TotalDays,
                            BillingPeriod = inAppinfo.BillingPeriod,
                            Price = new Price
                            {
                                FullPrice = FormatPrice(validProductPricing.DisplayPriceBeforeDiscount, pricingInfo.DisplayCurrency),
                                PricePerMonth = FormatPrice(Math.Floor(validProductPricing.DisplayPriceBeforeDiscount / 12 * 100) / 100, pricingInfo.DisplayCurrency),
                                FullPriceWithDiscount = $"{validProductPricing.DisplayPrice} {pricingInfo.DisplayCurrency}"
                            },
                            AdditionalInfo = new AdditionalInfo
                            {
                                PlanDisplayName = validProductPricing.Name,
                                DevicesMobile = inAppinfo.DisplayDevicesMobile,
                                DevicesPC = inAppinfo.DisplayDevicesPC,
                                NumberOfAccounts = inAppinfo.NumberOfAccounts,
                                StorageInBytes = inAppinfo.StorageInBytes
                            }
                        });
                    }
                }

                if (productPricing.PayProError != null)
                {
                    Log.WriteError(nameof(PayProCheckoutService), "PayPro returned error: {0}", productPricing.PayProError);
                }
            }
            catch (BadResponseException ex)
            {
                Log.WriteError(nameof(PayProCheckoutService), "Get PayPro Plans failed with ex: {0}", ex.ToString());
            }

            return plans;
        }

        private string FormatPrice(double price, string currency)
        {
            // Starts from the current thread culture's number format without user overrides and
            // clones it before editing. It then forces '.' as the currency decimal separator and
            // sets the mapped symbol.
            var symbol = CurrencyCodeMapper.GetSymbol(currency);
            var cultureName = Thread.CurrentThread.CurrentCulture.Name;
            var numberFormat = new CultureInfo(cultureName, false).NumberFormat;
            numberFormat = (NumberFormatInfo)numberFormat.Clone();
            numberFormat.CurrencyDecimalSeparator = ".";
            // Pattern 1 puts the symbol right after the number for BGN, HUF and PLN. Pattern 0
            // puts it in front, as in $4.99 for a dollar symbol.
            numberFormat.CurrencyPositivePattern = (currency.Equals("BGN") || currency.Equals("HUF") || currency.Equals("PLN")) ? 1 : 0; //sometimes symbol needs be after the price-value
            numberFormat.CurrencySymbol = symbol;

            // "C" still uses the culture's group separator and currency decimal digits, so the
            // number of decimals shown follows that culture.
            var formattedPrice = string.Format(numberFormat, "{0:C}", price);
            Log.WriteRelease(nameof(PayProCheckoutService), "FormattedPrice: {0} with locale: {1} currency Pattern: {2}", formattedPrice, cultureName, numberFormat.CurrencyPositivePattern);

            return formattedPrice;
        }

        private Task<PPGProductPricingResponse> GetProductPricings(string language, Dictionary<string, PPGInAppInfo> infoPerInApp)
        {
            // Every product is requested at quantity 1, so the returned prices are for a single
            // unit.
            var products = new List<PPGRequestProduct>();

            foreach (var inAppinfo in infoPerInApp.Values)
            {
                products.Add(new PPGRequestProduct
                { ProductId = inAppinfo.PayProProductID, Quantity = 1 });
            }

            // The test-mode flag and secret key are read from configuration on every request.
            var productPrincingRequest = new PPGProductPricingRequest
            {
                UseTestMode = AppConfiguration.PayProTestMode,
                SecretKey = AppConfiguration.PayProTestSecretKey,
                Products = products
            };

            return brivoVia.GetPayProProductPricing(productPrincingRequest, CancellationToken.None);
        }
    }
}
