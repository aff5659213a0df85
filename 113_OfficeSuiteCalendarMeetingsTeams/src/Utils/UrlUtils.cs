using System;
using System.Collections.Specialized;
using System.Web;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils;

internal class UrlUtils
{
    /// <summary>
    /// Empty, and domain validation is switched off, so no host is checked against a list.
    /// </summary>
    private static readonly string[] HostDomainList = { };
    private const bool EnableEscapingUrlDuringValidation = true;
    private const bool EnableDomainValidationOnUrl = false;
    private const bool EnableJoinLauncherParameters = true;
    private const bool EnableAnonJoinBypass = true;

    /// <summary>
    ///     Determines whether the specified URI to validate has valid scheme.
    /// </summary>
    /// <param name="uriToValidate">The URI to test.</param>
    /// <returns>
    ///     <c>true</c> if [is URI scheme valid] [the specified URI]; otherwise, <c>false</c>.
    /// </returns>
    private static bool IsUriSchemeValid(string uriToValidate)
    {
        // A string that only passed the escaped well-formed check may not parse as-is,
        // so an unescaped invalid string is rejected here.
        if (!Uri.TryCreate(uriToValidate, UriKind.Absolute, out var result))
        {
            return false;
        }

        // Allow only http(s)
        if ((result.Scheme != Uri.UriSchemeHttp) && (result.Scheme != Uri.UriSchemeHttps))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    ///     Checks whether it is a valid URL and if URL scheme is valid.
    /// </summary>
    /// <param name="urlToValidate">The URI to test.</param>
    /// <returns>
    ///     <c>true</c> if [is URI format and scheme valid] [the specified URI]; otherwise, <c>false</c>.
    /// </returns>
    private static bool IsUrlFormatAndSchemeValid(string urlToValidate)
    {
        var result = false;
        var valid = Uri.IsWellFormedUriString(urlToValidate, UriKind.Absolute);

        if (!valid)
        {
            // Second try on the escaped form lets through links whose only problem is characters
            // such as spaces that need percent-encoding.
            valid = Uri.IsWellFormedUriString(Uri.EscapeUriString(urlToValidate), UriKind.Absolute);
        }

        if (valid)
        {
            result = IsUriSchemeValid(urlToValidate);
        }

        return result;
    }

    /// <summary>
    ///     Validates the URL.
    /// </summary>
    /// <param name="url">The URL.</param>
    /// <returns>True/False indicating URL is valid or not </returns>
    internal static bool IsValidUrl(string url)
    {
        var isValidUrl = false;

        if (!string.IsNullOrEmpty(url) && IsUrlFormatAndSchemeValid(url))
        {
            isValidUrl = true;
        }

        return isValidUrl;
    }

    /// <summary>
    ///     Builds the decoded meeting URL and the path and query of the modified meeting URL.
    /// </summary>
    /// <param name="skypeTeamsMeetingUrl">The Teams Meeting URL</param>
    /// <param name="context">Application from where the Join Meeting was invoked e.g. Skype, TFL, etc.</param>
    /// <returns>Decoded Teams Meeting URL and path and query of the Teams Meeting URL with join launcher parameters</returns>
    internal static Tuple<string, string> GetUrlPair(string skypeTeamsMeetingUrl, string context)
    {
        Tuple<string, string> urlPair = null;
        try
        {
            if (string.IsNullOrEmpty(skypeTeamsMeetingUrl))
            {
                return urlPair;
            }

            // Decoding first means an already percent-encoded link, such as one with %3a instead
            // of ':', is parsed as a normal URL; the decoded form is also the first item returned.
            skypeTeamsMeetingUrl = HttpUtility.UrlDecode(skypeTeamsMeetingUrl);

            var uriBuilder = new UriBuilder(skypeTeamsMeetingUrl);
            var queryDict = HttpUtility.ParseQueryString(uriBuilder.Query);
            // Adds the join-launch parameters; the host of the link itself becomes the fqdn value.
            AppendJoinLauncherParameters(uriBuilder.Host, ref queryDict, context);
            uriBuilder.Query = queryDict.ToString();
            var modifiedTeamsMeetingUrl = new Uri(uriBuilder.ToString());

            // Only path and query are kept, for example
            // "/l/meetup-join/abc?deeplinkId=...&fqdn=host&launchAgent=ctx&anon=true".
            string vanityUrl = modifiedTeamsMeetingUrl.PathAndQuery;

            urlPair = new Tuple<string, string>(skypeTeamsMeetingUrl, vanityUrl);
        }
        catch (Exception)
        {
            return urlPair;
        }

        return urlPair;
    }

    /// <summary>
    ///     Appends default parameters to modified teams meeting URL for join launcher.
    /// </summary>
    /// <param name="host">The host.</param>
    /// <param name="query">The query.</param>
    /// <param name="context">Application from where the Join Meeting was invoked e.g. Skype, TFL, etc.</param>
    internal static void AppendJoinLauncherParameters(string host, ref NameValueCollection query, string context)
    {
        // Set replaces any existing value, so a link that already carries these names keeps
        // one value each; a fresh GUID is made on every call.
        query.Set("deeplinkId", Guid.NewGuid().ToString());
        query.Set("fqdn", host);
        query.Set("launchAgent", context);
        query.Set("anon", "true");
    }
}
