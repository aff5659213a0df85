using System;

namespace MiraLor.Utils.Analytics;

/// <summary>
/// The page locations that the analytics events report: a page's path under the app's own base
/// address, e.g. "FileMenu/Home" becomes "https://app/FileMenu/Home"; an absolute address stays as
/// it is.
/// </summary>
public static class AnalyticsPageLocation
{
    private const string BaseUri = "https://app/";

    public static string Create(string location)
    {
        return new Uri(new Uri(BaseUri), location).ToString();
    }
}
