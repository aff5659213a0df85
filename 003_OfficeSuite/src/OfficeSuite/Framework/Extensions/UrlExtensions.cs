namespace OfficeSuite.Framework.Extensions;

/// <summary>
/// Joins a server address or DAV path and a relative part with one '/' between them, as the calendar and contacts
/// address, folder and unique-identifier services build their resource paths; an empty side gives the other.
/// </summary>
public static class UrlExtensions
{
    public static string UrlCombine(this string baseUrl, string relativeUrl)
    {
        if (string.IsNullOrEmpty(baseUrl))
        {
            return relativeUrl;
        }

        if (string.IsNullOrEmpty(relativeUrl))
        {
            return baseUrl;
        }

        return baseUrl.TrimEnd('/') + "/" + relativeUrl.TrimStart('/');
    }
}
