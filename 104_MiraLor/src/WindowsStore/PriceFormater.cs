/*
 * Converts between price strings and numbers for one currency code. TryParse tries three
 * CurrencyFormatter setups in turn and keeps the first number it gets: the currency's default
 * formatting, then the user's home region, then the store country. The third try runs only when a
 * store country was given, so the one-argument constructor skips it. FormatDouble rounds to cents
 * before formatting.
 */
using Windows.Globalization.NumberFormatting;
using Windows.System.UserProfile;

namespace MiraLor.WindowsStore;

public class PriceFormater
{
    readonly string priceCurrency;
    readonly string storeCountry;

    public PriceFormater(string priceCurrency) : this(priceCurrency, null)
    {
    }

    public PriceFormater(string priceCurrency, string storeCountry)
    {
        this.priceCurrency = priceCurrency;
        this.storeCountry = storeCountry;
    }

    public bool TryParse(string formatedPrice, out double price)
    {
        string homeCountry = GlobalizationPreferences.HomeGeographicRegion;
        double? parsedPrice =
            new CurrencyFormatter(priceCurrency).ParseDouble(formatedPrice);
        if (!parsedPrice.HasValue)
        {
            parsedPrice =
                new CurrencyFormatter(priceCurrency, new[] { homeCountry },
                    homeCountry).ParseDouble(formatedPrice);
            if (!parsedPrice.HasValue && !string.IsNullOrWhiteSpace(storeCountry))
            {
                parsedPrice =
                    new CurrencyFormatter(priceCurrency, new[] { storeCountry },
                        storeCountry).ParseDouble(formatedPrice);
            }
        }

        if (parsedPrice != null)
        {
            price = parsedPrice.Value;
            return true;
        }

        // On failure the price is set to zero, so callers must check the return value.
        price = 0D;
        return false;
    }

    public string FormatDouble(double price)
    {
        CurrencyFormatter format = new(priceCurrency);
        // Midpoints round away from zero, so 0.125 becomes 0.13, not 0.12.
        double priceRounded = System.Math.Round(price, 2, System.MidpointRounding.AwayFromZero);
        return format.FormatDouble(priceRounded);
    }


}
