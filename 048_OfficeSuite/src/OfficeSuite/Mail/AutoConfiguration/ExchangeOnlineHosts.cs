using System;
using System.Collections.Generic;
namespace OfficeSuite.Mail.AutoConfiguration;

/// <summary>
/// Recognises the worldwide Exchange Online endpoints by host name.
/// </summary>
internal static class ExchangeOnlineHosts
{
    private static readonly HashSet<string> WorldwideHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "outlook.office365.com",
        "outlook.office.com",
    };

    /// <summary>
    /// Only absolute URLs match, and host comparison ignores case. A bare host name such as
    /// "outlook.office.com" returns false.
    /// </summary>
    public static bool IsWorldwideHost(string url)
    {
        var result = false;

        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            result = WorldwideHosts.Contains(uri.Host);
        }

        return result;
    }
}
