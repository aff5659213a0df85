/*
 * Builds display items for the schedule view from stored event data. CreateOccurrences walks the
 * events lazily and calls CreateOccurrence once per expanded tick value, or once for the event
 * itself when it has none. CreateOccurrence moves the event's own duration onto that start,
 * converts timed events to local time and copies the event's fields onto a new Occurrence.
 * GetOccurrenceType maps the stored recurrence kind to the display kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.Services;

internal class OccurrenceFactory : IOccurrenceFactory
{
    /// <summary>
    /// Lazily turns stored events into displayable items. An event with expanded occurrences gives
    /// one item for each occurrence. Otherwise it gives one item at its own start. The
    /// forceReadOnly flag marks every item as read-only when set.
    /// </summary>
    public IEnumerable<Occurrence> CreateOccurrences(IReadOnlyList<OccurrenceInfo> occurrenceInfos, bool forceReadOnly)
    {
        foreach (OccurrenceInfo rootEvent in occurrenceInfos)
        {
            if (rootEvent.Occurrences.Any())
            {
                foreach (var occurrence in rootEvent.Occurrences)
                {
                    // Each expanded value is used twice: as the recurrence id, and, read as UTC
                    // ticks, as the occurrence start.
                    yield return CreateOccurrence(rootEvent, occurrence, new DateTime(occurrence, DateTimeKind.Utc), forceReadOnly);
                }
            }
            else
            {
                var occurrence = CreateOccurrence(rootEvent, rootEvent.RecurrenceId, rootEvent.Start, forceReadOnly);
                yield return occurrence;
            }
        }
    }

    private Occurrence CreateOccurrence(OccurrenceInfo root, long recurrenceId, DateTime occurrenceStartDateTimeUtc, bool forceReadOnly)
    {
        // All-day means both time zones are null; a single zone on either end makes the event
        // timed.
        var allDayEvent = root.StartTimeZone == null && root.EndTimeZone == null;

        // Every occurrence gets the root event's length: a 09:00–10:30 event expanded at 14:00 UTC
        // ends at 15:30 UTC.
        var duration = root.End - root.Start;
        var occurrenceEndDateTimeUtc = occurrenceStartDateTimeUtc + duration;

        // All-day times are left unconverted, so their day boundaries do not shift with the local
        // offset.
        var occurrenceStartDateTimeLocal = !allDayEvent
            ? occurrenceStartDateTimeUtc.FromUtcToLocalTimeZone()
            : occurrenceStartDateTimeUtc;

        var occurrenceEndDateTimeLocal = !allDayEvent
            ? occurrenceEndDateTimeUtc.FromUtcToLocalTimeZone()
            : occurrenceEndDateTimeUtc;

        var occurrence = new Occurrence
        {
            Id = new OccurrenceId(root.Account, root.Id, recurrenceId),
            TimeSpan = new DateTimeSpan(occurrenceStartDateTimeLocal, occurrenceEndDateTimeLocal),
            Name = root.Summary,
            AllDayEvent = allDayEvent,
            OccurrenceType = GetOccurrenceType(root.RecurrenceType),
            Location = root.Location,
            OrganizerName = root.OrganizerName,
            OrganizerAddress = root.OrganizerAddress,
            IsReadOnly = forceReadOnly || root.IsReadOnly,
            FolderId = root.FolderId,
            Transparency = root.Transparency,
            EventStatus = root.EventStatus,
            AttendeeStatus = root.AttendeeStatus,
            Color = root.Color,
            IsMeeting = root.IsMeeting,
            ComponentId = root.ComponentId
        };

        return occurrence;
    }

    private OccurrenceType GetOccurrenceType(EventRecurrenceType eventRecurrenceType)
    {
        // Any recurrence kind not listed, including values outside the enum, is shown as Single.
        return eventRecurrenceType switch
        {
            EventRecurrenceType.Single => OccurrenceType.Single,
            EventRecurrenceType.Overridden => OccurrenceType.Overridden,
            EventRecurrenceType.Recurring => OccurrenceType.Recurring,
            _ => OccurrenceType.Single
        };
    }
}
