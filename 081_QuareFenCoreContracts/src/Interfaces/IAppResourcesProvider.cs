using System.Globalization;

namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// The program's localized strings, looked up by resource key in the current UI culture.
/// </summary>
public interface IAppResourcesProvider
{
    CultureInfo CultureInfo { get; set; }

    string GetString(string key);

    /// <summary>
    /// Like GetString, for keys that may be missing: gives no exception for them.
    /// </summary>
    string GetStringSafe(string key);
}
