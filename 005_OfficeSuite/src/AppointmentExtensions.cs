/*
 * Expands Telerik ScheduleView appointments into the concrete occurrences that fall within a day
 * or a date span, and decides whether a recurring series can be split at a given date. Each public
 * occurrence query builds a span, calls GetOccurrences to expand the appointment, and filters the
 * expanded results against that span. GetOccurrences uses the recurrence rule for recurring
 * appointments and the master occurrences otherwise. GetAppointmentData casts an occurrence back
 * to this application's appointment data.
 */
using OfficeSuite.Organizer.Wpf.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

public static class AppointmentExtensions
{
    public static IEnumerable<Occurrence> GetAppointmentOccurencesExperimental(this IAppointment appointment, DateTime date)
    {
        // The day span runs from date to date plus one day, e.g. 5 March 00:00 to 6 March 00:00.
        var span = new DateSpan(date, date.AddDays(1));
        // Keeps an occurrence that starts before the span ends and ends at or after its start, so
        // one from 23:00 to 00:00 the previous evening is still kept.
        return GetOccurrences(appointment, span, Enumerable.Empty<IResource>())
            .Where(o => o.Start < span.End && o.End >= span.Start);
    }

    public static IEnumerable<Occurrence> GetAppointmentOccurences(this IAppointment appointment, DateTime date)
    {
        return GetAppointmentOccurences(appointment, new DateSpan(date, date.AddDays(1)));
    }

    public static IEnumerable<Occurrence> GetAppointmentOccurences(this IAppointment appointment, DateTime start, DateTime end)
    {
        return GetAppointmentOccurences(appointment, new DateSpan(start, end));
    }

    public static IEnumerable<Occurrence> GetAppointmentOccurences(this IAppointment appointment, IDateSpan span)
    {
        // The span limits the expansion, and the results are filtered again with IntersectsWith.
        return GetOccurrences(appointment, span, Enumerable.Empty<IResource>())
            .Where(o => o.IntersectsWith(span));
    }

    public static IEnumerable<Occurrence> GetAppointmentOccurences(this IEnumerable<IAppointment> appointments, DateTime date)
    {
        // Concatenates the per-day occurrences of every appointment in input order.
        return appointments.SelectMany(a => GetAppointmentOccurences(a, date));
    }

    private static IEnumerable<Occurrence> GetOccurrences(IAppointment appointment, IDateSpan effectiveSpan, IEnumerable<IResource> parentKeys)
    {
        if (appointment.IsRecurring())
        {
            // No resources and no exception keys are passed, so the expansion is not narrowed by
            // either.
            return appointment.GetRecurrenceOccurrences(effectiveSpan, parentKeys, Enumerable.Empty<string>());
        }
        else
        {
            return appointment.GetMasterOccurrences(effectiveSpan);
        }
    }

    /// <summary>
    /// Gets the caller appointment data for an occurrence.
    /// </summary>
    /// <param name="occurrence">The occurrence whose caller data you want to retrieve.</param>
    /// <returns>The caller appointment data if it exists, null otherwise.</returns>
    public static IAppointmentData GetAppointmentData(this IOccurrence occurrence)
    {
        // A null occurrence, or an appointment that is not IAppointmentData, gives null instead of
        // throwing.
        return (occurrence?.GetAppointment()) as IAppointmentData;
    }

    public static bool CanBeSplit(this IAppointment appointment, DateTime splitDate)
    {
        // With no RecursUntil and no MaxOccurrences the series never ends, and the result stays
        // true.
        var canBeSplit = false;
        // Only a recurring series can be split, and only at a date later than its first start.
        if (appointment.IsRecurring() && splitDate > appointment.Start)
        {
            canBeSplit = true;
            if (appointment.RecurrenceRule.Pattern.RecursUntil != null)
            {
                // With an end date, the split must come before it, e.g. until 10 June allows 9
                // June but not 10 June.
                canBeSplit = splitDate < appointment.RecurrenceRule.Pattern.RecursUntil;
            }
            else if (appointment.RecurrenceRule.Pattern.MaxOccurrences != null)
            {
                // With a count limit, the split is allowed only if the pattern still yields at
                // least one occurrence in the range from one millisecond after splitDate up to
                // DateTime.MaxValue.
                canBeSplit = appointment.RecurrenceRule.Pattern.GetOccurrences(appointment.Start, splitDate.AddMilliseconds(1), DateTime.MaxValue).Any();
            }
        }
        return canBeSplit;
    }
}
