using System;

namespace OfficeSuite.Organizer.Common;

/// <summary>
/// A stretch of time from Start to End, as an occurrence or a working-hours block covers it.
/// </summary>
public readonly record struct DateTimeSpan(DateTime Start, DateTime End)
{
    /// <summary>
    /// No span: both ends at DateTime.MinValue, as a default value has them.
    /// </summary>
    public static DateTimeSpan Null { get; } = default;

    public TimeSpan Interval => End - Start;

    /// <summary>
    /// Whether the span ends at a midnight, so that its last day is the one before End.
    /// </summary>
    public bool EndIsStartOfDay => End == End.Date;

    /// <summary>
    /// Whether the span runs past the midnight that ends its first day; one that ends at that
    /// midnight stays in its day.
    /// </summary>
    public bool IsMultiDay => End > Start.Date.AddDays(1);

    /// <summary>
    /// Whether the time falls in the span: from Start, up to but not including End.
    /// </summary>
    public bool ContainsStart(DateTime dateTime) => dateTime >= Start && dateTime < End;

    /// <summary>
    /// Whether the two spans share time; a span of no length shares it when it stands inside the other.
    /// </summary>
    public bool Intersects(DateTimeSpan other) =>
        Start == End || other.Start == other.End
            ? ContainsStart(other.Start) || other.ContainsStart(Start) || Start == other.Start
            : Start < other.End && other.Start < End;

    /// <summary>
    /// The time that the two spans share, when they share any.
    /// </summary>
    public static bool Intersection(DateTimeSpan first, DateTimeSpan second, out DateTimeSpan intersection)
    {
        intersection = new DateTimeSpan(first.Start > second.Start ? first.Start : second.Start, first.End < second.End ? first.End : second.End);
        return first.Intersects(second);
    }
}
