/*
 * Handles a custom-scheme activation URI by checking its scheme and action, reading the process-id
 * query parameter and bringing that process's main window to the front. Control runs from
 * VerifyUri through GetKeyValuePairs and an integer parse to TryBringToFront, and any failed step
 * returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;

namespace QuareFen.Windows.Protocols;

public class ProtocolUri
{
    public bool TryActivateRunningInstance(string arg, string protocolScheme)
    {
        if ( !VerifyUri(arg, protocolScheme, "activate-module", out Uri uri) )
            return false;

        Dictionary<string, string> kvPairs = GetKeyValuePairs(uri);

        if ( !kvPairs.TryGetValue("process-id", out string processIdValue) )
            return false;

        if ( !int.TryParse(processIdValue, out int processId) )
            return false;

        return TryBringToFront(processId);
    }

    #region internals

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool VerifyUri(string uriString, string scheme, string action, out Uri uri)
    {
        uri = null;

        if ( string.IsNullOrWhiteSpace(uriString) )
            return false;

        if ( !Uri.TryCreate(uriString, UriKind.Absolute, out uri) )
            return false;

        if ( !string.Equals(uri.Scheme, scheme, StringComparison.OrdinalIgnoreCase) )
            return false;

        // The first path segment must equal the action, ignoring case; Segments keep trailing
        // slashes, so a segment of "activate-module/" would not match.
        if ( !string.Equals(uri.Segments.FirstOrDefault(), action, StringComparison.OrdinalIgnoreCase) )
            return false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Dictionary<string, string> GetKeyValuePairs(Uri uri)
    {
        // For a repeated key, the collection joins the values with commas, so
        // "process-id=1&process-id=2" gives "1,2", which then fails int.TryParse.
        NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);

        var kvPairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach ( string key in queryParams.AllKeys )
        {
            // A query entry with no '=' comes back with a null key and is skipped.
            if ( key == null )
                continue;

            // This is a second decode on top of ParseQueryString's own, so "%2541" ends as "A".
            string decodedValue = Uri.UnescapeDataString(queryParams[key] ?? string.Empty);
            kvPairs[key] = decodedValue;
        }

        return kvPairs;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TryBringToFront(int processId)
    {
        // Any exception from the window call becomes false.
        try
        {
            WindowsUtils.BringMainWindowToFront(processId);
            return true;
        }
        catch ( Exception )
        {
            return false;
        }
    }

    #endregion
}
