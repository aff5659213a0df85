using System.Linq;
using System.Collections.Generic;
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

/// <summary>Abstract base class for recurring patterns.</summary>
public abstract class RecurringPattern
{
    /// <summary>
    /// Deleted and overridden occurrences are keyed by recurrence id; the setters copy the input,
    /// so later changes to the caller's collections do not reach the pattern.
    /// </summary>
    private HashSet<long> deletedOccurrences = new HashSet<long>();
    private SortedDictionary<long, Occurrence2> overriddenOccurrences = new SortedDictionary<long, Occurrence2>();

    /// <summary>Gets or sets the start date and time of the recurring pattern.</summary>
    public required DateTime2 Start { get; set; }

    /// <summary>Gets or sets the start time zone id</summary>
    public string? StartTimeZone { get; set; }

    /// <summary>Gets or sets the end time zone id.</summary>
    public string? EndTimeZone { get; set; }

    /// <summary>Gets or sets the duration of the recurring pattern.</summary>
    public TimeSpan Duration { get; set; }

    /// <summary>Gets or sets the until date of the recurring pattern.</summary>
    public long RecursUntil { get; set; } = long.MaxValue;

    /// <summary>Gets or sets the interval, in days, hours, etc.</summary>
    public required int Interval { get; set; }

    /// <summary>Gets or sets the number of occurrences after which the pattern stops recurring.</summary>
    public long OccurrencesCount { get; set; } = long.MaxValue;

    /// <summary>
    /// Deleted occurrences will stop generating occurrences at certain points. Main purpose is to limit generation of recurrences.
    /// </summary>
    public IReadOnlyCollection<long> DeletedOccurrences { get => deletedOccurrences; set => deletedOccurrences = new(value ?? Enumerable.Empty<long>()); }

    /// <summary>
    /// Overriden occurrences will stop generating occurrences at certain points and will be generated instead. Main purpose is to limit generation of recurrences.
    /// </summary>
    public IReadOnlyCollection<Occurrence2> OverriddenOccurrences
    {
        get => overriddenOccurrences.Values;
        set
        {
            overriddenOccurrences = new SortedDictionary<long, Occurrence2>();
            if (value != null)
            {
                foreach (var occurrence in value)
                {
                    // If two overrides share a RecurrenceId, the last one wins.
                    overriddenOccurrences[occurrence.RecurrenceId] = occurrence;
                }
            }
        }
    }

    public bool ContainsOverriddenOccurrence(long recurrenceId) => overriddenOccurrences.ContainsKey(recurrenceId);
    /// <summary>
    /// Linear scan over the overrides; ContainsOverriddenOccurrence gives the same answer through a
    /// key lookup.
    /// </summary>
    public bool IsRegularOccurrence(long recurrenceId) => !deletedOccurrences.Contains(recurrenceId) && !OverriddenOccurrences.Any(oc => oc.RecurrenceId == recurrenceId);

    ///<summary>Gets the number of interval which which being generated.</summary>
    public virtual long IntervalsCount => MathUtils.LeastCommonMultiple(MaxIntervalsCount, Interval) / Interval;

    /// <summary>Gets the length of a recurrence interval, in ticks.
    /// <remarks>This takes into account the offset between recurrence pattern cycles and local days, weeks, etc.</remarks>
    /// </summary>
    public virtual long IntervalTicks => MathUtils.LeastCommonMultiple(MaxIntervalsCount, Interval) / MaxIntervalsCount * MinIntervalTicks;

    /// <summary>Gets the maximum cycle count.</summary>
    public abstract int MaxIntervalsCount { get; }

    /// <summary>Gets the min. interval duration, in ticks.</summary>
    public abstract long MinIntervalTicks { get; }
}
