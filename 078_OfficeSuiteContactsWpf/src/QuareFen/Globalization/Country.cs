using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace QuareFen.Globalization;

/// <summary>
/// A country by its English name and its two-letter ISO 3166 code, as the regions of the .NET cultures give them.
/// </summary>
public sealed class Country
{
    private Country(string name, string twoLetterCode)
    {
        Name = name;
        TwoLetterCode = twoLetterCode;
    }

    public string Name { get; }

    public string TwoLetterCode { get; }

    /// <summary>
    /// Every country once, in name order.
    /// </summary>
    public static IReadOnlyList<Country> All { get; } = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
        .Select(culture => { try { return new RegionInfo(culture.Name); } catch (ArgumentException) { return null; } })
        .Where(region => region != null && region.TwoLetterISORegionName.Length == 2 && char.IsLetter(region.TwoLetterISORegionName[0]))
        .GroupBy(region => region.TwoLetterISORegionName, StringComparer.OrdinalIgnoreCase)
        .Select(group => new Country(group.First().EnglishName, group.Key.ToUpperInvariant()))
        .OrderBy(country => country.Name, StringComparer.CurrentCulture)
        .ToList();

    public static Country? FindByTwoLetterCode(string code)
    {
        return All.FirstOrDefault(country => string.Equals(country.TwoLetterCode, code, StringComparison.OrdinalIgnoreCase));
    }

    public static Country? FindByCountryNameExact(string name)
    {
        return All.FirstOrDefault(country => string.Equals(country.Name, name, StringComparison.CurrentCultureIgnoreCase));
    }
}
