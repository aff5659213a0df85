using System;

namespace OfficeSuite.BrivoVia.Data;

/// <summary>
/// Reads a page of any listing as Pager does.
/// </summary>
public static class PagerExtensions
{
    /// <summary>
    /// The server marks the last page with the cursor "stop", in any letter case.
    /// </summary>
    public static bool IsLastPageReached<T>(this IPager<T> pager) => string.Equals(pager.Cursor, "stop", StringComparison.OrdinalIgnoreCase);
}
