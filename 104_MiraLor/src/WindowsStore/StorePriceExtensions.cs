/*
 * Parses a store price's formatted base price with PriceFormater; a failed parse returns zero,
 * which looks the same as a free price.
 */
using Windows.Services.Store;

namespace MiraLor.WindowsStore;

public static class StorePriceExtensions
{
    public static double ParseDouble(this StorePrice storePrice)
    {
        PriceFormater priceFormater = new(storePrice.CurrencyCode);
        bool success = priceFormater.TryParse(storePrice.FormattedBasePrice, out double price);
        return success ? price : 0D;
    }
}
