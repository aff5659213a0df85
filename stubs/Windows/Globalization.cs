// Stand-in for the Windows Runtime's number formatting and user profile (Windows.Globalization,
// Windows.System.UserProfile): the suite's calls only, done with .NET's own culture data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Windows.Globalization.NumberFormatting
{
    public sealed class CurrencyFormatter
    {
        private readonly NumberFormatInfo format;

        public CurrencyFormatter(string currencyCode) : this(currencyCode, null, null)
        {
        }

        public CurrencyFormatter(string currencyCode, IEnumerable<string> languages, string geographicRegion)
        {
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            CultureInfo culture = cultures.FirstOrDefault(c => geographicRegion != null && new RegionInfo(c.Name).TwoLetterISORegionName == geographicRegion)
                ?? CultureInfo.CurrentCulture;
            CultureInfo currencyCulture = cultures.FirstOrDefault(c => new RegionInfo(c.Name).ISOCurrencySymbol == currencyCode);

            format = (NumberFormatInfo)culture.NumberFormat.Clone();
            format.CurrencySymbol = currencyCulture != null ? new RegionInfo(currencyCulture.Name).CurrencySymbol : currencyCode;
        }

        public double? ParseDouble(string text) =>
            double.TryParse(text, NumberStyles.Currency, format, out double value) ? value : (double?)null;

        public string FormatDouble(double value) => value.ToString("C", format);
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static string HomeGeographicRegion => RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}

namespace Windows.Data.Json
{
    public sealed class JsonObject
    {
        private readonly Dictionary<string, object> values;

        private JsonObject(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public static JsonObject Parse(string input) =>
            new JsonObject(new global::System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, object>>(input)
                ?? new Dictionary<string, object>());

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public JsonValue this[string key] => new JsonValue(values[key]);
    }

    public sealed class JsonValue
    {
        private readonly object value;

        internal JsonValue(object value)
        {
            this.value = value;
        }

        public string GetString() => (string)value;
    }
}
