/*
 * Holds one computed occurrence of a recurring item: a series key, start, duration and per-end
 * time zones, with the end time, all-day status and override status derived from those stored
 * values; equality and hashing cover both stored and derived properties.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

public class Occurrence2
{
    public long RecurrenceId { get; set; }
    public DateTime2 Start { get; set; }
    public string StartTimeZone { get; set; }
    public string EndTimeZone { get; set; }
    public TimeSpan Duration { get; set; }

    public DateTime2 End => Start + Duration;

    /// <summary>
    /// An occurrence counts as all-day only when both zones are null; if just one zone is set, it
    /// is not.
    /// </summary>
    public bool IsAllDay => StartTimeZone is null && EndTimeZone is null;

    /// <summary>
    /// Compares RecurrenceId with the tick count of Start, so any start whose ticks differ from
    /// that key reports as overridden.
    /// </summary>
    public bool IsOverridden => !(Start.Ticks == RecurrenceId);

    public override bool Equals(object? obj)
    {
        if (obj is not Occurrence2 other)
            return false;

        // Time zone names compare by string value, and two null zones match; End and IsAllDay are
        // compared as well.
        return RecurrenceId == other.RecurrenceId &&
            EqualityComparer<DateTime2>.Default.Equals(Start, other.Start) &&
            StartTimeZone == other.StartTimeZone &&
            EndTimeZone == other.EndTimeZone &&
            EqualityComparer<TimeSpan>.Default.Equals(Duration, other.Duration) &&
            EqualityComparer<DateTime2>.Default.Equals(End, other.End) &&
            IsAllDay == other.IsAllDay;
    }

    public override int GetHashCode()
    {
        int hashCode = 188836039;
        // Multiplying by a negative prime mixes each field into the running value. The
        // multiplication overflows and wraps unless the build turns on overflow checking.
        hashCode = hashCode * -1521134295 + RecurrenceId.GetHashCode();
        hashCode = hashCode * -1521134295 + EqualityComparer<DateTime2>.Default.GetHashCode(Start);
        // A null zone name hashes to zero here rather than throwing.
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(StartTimeZone);
        hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(EndTimeZone);
        hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan>.Default.GetHashCode(Duration);
        hashCode = hashCode * -1521134295 + EqualityComparer<DateTime2>.Default.GetHashCode(End);
        hashCode = hashCode * -1521134295 + IsAllDay.GetHashCode();
        return hashCode;
    }
}
