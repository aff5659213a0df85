/*
 * Maps ISO currency codes to display symbols from the culture data of the running .NET platform.
 * The static constructor builds the table once, and GetSymbol only reads it afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MiraLor.PayPro
{
    public static class CurrencyCodeMapper
    {
        private static readonly Dictionary<string, string> SymbolsByCode;

        static CurrencyCodeMapper()
        {
            SymbolsByCode = new Dictionary<string, string>();
            // TryCreateRegion returns null for any culture name that RegionInfo rejects, and those
            // nulls are dropped here.
            var regionInfos = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(x => TryCreateRegion(x.Name))
                .Where(x => x != null);
            
            foreach (var region in regionInfos)
            {
                // Several regions can share one currency code. The first region enumerated keeps
                // its symbol and later ones are skipped, which also stops Add from throwing on a
                // duplicate key.
                if (!SymbolsByCode.ContainsKey(region.ISOCurrencySymbol))
                {
                    SymbolsByCode.Add(region.ISOCurrencySymbol, region.CurrencySymbol);
                }
            }
        }

        private static RegionInfo TryCreateRegion(string name)
        {
            try
            {
                return new RegionInfo(name);
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Tries to find the currency symbol for given currency code. If no matches are found returns given currency code.
        /// </summary>
        public static string GetSymbol(string code)
        {
            // A missing code leaves result null, and a null code makes TryGetValue throw
            // ArgumentNullException. The lookup is case-sensitive, so "eur" misses even when "EUR"
            // is present.
            SymbolsByCode.TryGetValue(code, out var result);
            if (string.IsNullOrWhiteSpace(result))
            {
                // An unknown code such as "XYZ" comes back as "XYZ" itself.
                result = code;
            }

            return result;
        }
    }
}
