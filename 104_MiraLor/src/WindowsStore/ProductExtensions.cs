/*
 * Turns a Store product's formatted base price into a number, using a PriceFormater for its
 * currency code. It returns 0 when parsing fails.
 */
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    public static class ProductExtensions
    {
        public static double GetPrice(this StoreProduct storeProduct)
        {
            PriceFormater formater = new PriceFormater(storeProduct.Price.CurrencyCode);

            if (formater.TryParse(storeProduct.Price.FormattedBasePrice, out double price))
            {
                return price;
            }

            return 0;
        }
    }
}
