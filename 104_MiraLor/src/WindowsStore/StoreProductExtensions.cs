/*
 * Reads trial, billing and price details of a store product through its SKUs. Trial and billing
 * queries use the first SKU, while the paid price and monthly price use the last. Six of the eight
 * methods call First or Last directly and throw on a product with no SKUs. TryGetBillingPeriod
 * also handles a null product or a null SKU list.
 */
using System;
using System.Linq;
using Windows.Services.Store;

namespace MiraLor.WindowsStore;

public static class StoreProductExtensions
{
    public static uint GetTrialPeriod(this StoreProduct product)
    {
        StoreSku fistSku = product.Skus.First();
        return fistSku.GetTrialPeriod();
    }

    public static StoreDurationUnit GetTrialPeriodUnit(this StoreProduct product)
    {
        StoreSku fistSku = product.Skus.First();
        return fistSku.GetTrialPeriodUnit();
    }

    public static bool TryGetBillingPeriod(this StoreProduct product, out StoreDurationUnit durationUnit)
    {
        StoreSku firstSku = product?.Skus?.FirstOrDefault();
        if (firstSku != null)
        {
            return firstSku.TryGetBillingPeriodUnit(out durationUnit);
        }

        durationUnit = default;
        return false;
    }

    public static bool IsTrial(this StoreProduct product)
    {
        StoreSku firstSku = product.Skus.First();
        return firstSku.HasTrial();
    }

    public static uint GetTrialPeriodInDays(this StoreProduct product)
    {
        const uint dayInWeeks = 7;
        // A month counts as a flat 30 days, so a 2-month trial gives 60.
        const uint monthInDays = 30;

        StoreSubscriptionInfo subscriptionInformation = product.Skus.First().SubscriptionInfo;

        if (subscriptionInformation.TrialPeriodUnit == StoreDurationUnit.Week)
        {
            return subscriptionInformation.TrialPeriod * dayInWeeks;
        }
        if (subscriptionInformation.TrialPeriodUnit == StoreDurationUnit.Day)
        {
            return subscriptionInformation.TrialPeriod;
        }
        if (subscriptionInformation.TrialPeriodUnit == StoreDurationUnit.Month)
        {
            return subscriptionInformation.TrialPeriod * monthInDays;
        }

        // Any other unit, such as Year or Hour, throws instead of being converted.
        throw new ArgumentException("Invalid duration unit");
    }

    public static string GetPricePerMonth(this StoreProduct product)
    {
        StoreSku lastSku = product.Skus.Last();
        StorePrice price = lastSku.Price;
        PriceFormater priceFormatery = new(price.CurrencyCode);
        string formattePrice = price.FormattedPrice;
        if (priceFormatery.TryParse(formattePrice, out double priceValue))
        {
            uint numberOfMonths = GetNumberOfMonths(lastSku.SubscriptionInfo);
            // Truncates to whole cents instead of rounding: 59.99 over 12 months is 4.9991...,
            // which becomes 4.99.
            double monthlyPriceValue = System.Math.Floor(priceValue / numberOfMonths * 100) / 100;
            return priceFormatery.FormatDouble(monthlyPriceValue);
        }

        throw new ArgumentException("Cannot get price per month");
    }

    public static bool IsSubscription(this StoreProduct storeProduct)
    {
        return storeProduct.Skus.Any(sku => sku.IsSubscription);
    }

    public static StorePrice GetPaidPrice(this StoreProduct storeProduct)
    {
        return storeProduct.Skus.Last().Price;
    }

    /// <summary>
    /// Converts the billing period to months, with years multiplied by 12; any other unit throws,
    /// so GetPricePerMonth fails for weekly or daily billing.
    /// </summary>
    static uint GetNumberOfMonths(StoreSubscriptionInfo subscriptionInfo)
    {
        if (subscriptionInfo.BillingPeriodUnit == StoreDurationUnit.Month)
        {
            return subscriptionInfo.BillingPeriod;
        }
        if (subscriptionInfo.BillingPeriodUnit == StoreDurationUnit.Year)
        {
            return subscriptionInfo.BillingPeriod * 12;
        }

        throw new ArgumentException("Invalid duration unit");
    }
}
