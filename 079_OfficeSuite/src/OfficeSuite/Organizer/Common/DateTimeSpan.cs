using System;

namespace OfficeSuite.Organizer.Common;

/// <summary>
/// A stretch of time from Start to End, as an occurrence or a working-hours block covers it.
/// </summary>
public readonly record struct DateTimeSpan(DateTime Start, DateTime End)
{
    public TimeSpan Interval => End - Start;

    /// <summary>
    /// Whether the span runs past the midnight that ends its first day; one that ends at that
    /// midnight stays in its day.
    /// </summary>
    public bool IsMultiDay => End > Start.Date.AddDays(1);

    /// <summary>
    /// Whether the time falls in the span: from Start, up to but not including End.
    /// </summary>
    public bool ContainsStart(DateTime dateTime) => dateTime >= Start && dateTime < End;
}
