/*
 * Copies one Ical.Net calendar event into the storage entity, using the etag, ICS URI and folder
 * id the caller passes in. The constructor turns date-times into tick counts, maps string
 * properties to enums, and builds the attendee and reminder lists. A date with a time zone name is
 * stored as UTC ticks. A floating date keeps its own ticks, and the zone name is kept alongside.
 */
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using System.Collections.Generic;
using System.Linq;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Adapters
{
    internal class CalNetEventToEntityEventAdapter : CalendarEvent
    {
        public CalNetEventToEntityEventAdapter(Ical.Net.CalendarComponents.CalendarEvent calendarEvent, string etag, string icsUri, int folderId)
        {
            FolderId = folderId;
            UniqueIdentifier = icsUri;
            VersionIdentifier = etag;

            CreationDate = calendarEvent.Created?.AsUtc.Ticks ?? 0;
            // A zoned start becomes UTC ticks and a floating start keeps its wall-clock ticks, so
            // 10:00 floating is stored as 10:00. A missing value gives 0. The end date below
            // follows the same rule.
            StartDate = (calendarEvent.DtStart.TimeZoneName != null ? calendarEvent.DtStart?.AsUtc.Ticks : calendarEvent.DtStart?.Ticks) ?? 0;
            StartDateTimeZoneId = calendarEvent.DtStart.TimeZoneName;
            EndDate = (calendarEvent.DtEnd.TimeZoneName != null ? calendarEvent.DtEnd?.AsUtc.Ticks : calendarEvent.DtEnd?.Ticks) ?? 0;
            EndDateTimeZoneId = calendarEvent.DtEnd.TimeZoneName;
            Summary = calendarEvent.Summary;
            Description = calendarEvent.Description;
            Location = calendarEvent.Location;
            // Categories are flattened into one comma-separated string, so Work and Travel become
            // "Work,Travel".
            Categories = string.Join(",", calendarEvent.Categories);
            // Each ToEnum call is given a default for its target enum: Public, Opaque and
            // Accepted.
            ScheduleType = calendarEvent.Class.ToEnum(EventScheduleType.Public);
            Transparency = calendarEvent.Transparency.ToEnum(EventTransparency.Opaque);
            EventStatus = calendarEvent.Status.ToEnum(ParticipationStatus.Accepted);
            // The UTC-or-floating choice here follows DtStart's zone name, not the recurrence id's
            // own, so the value is in the same form as StartDate.
            RecurrenceId = calendarEvent.DtStart.TimeZoneName != null? calendarEvent.RecurrenceId?.AsUtc.Ticks ?? 0: calendarEvent.RecurrenceId?.Ticks ?? 0;
            RecurrenceIdTimeZoneId = calendarEvent.RecurrenceId?.TimeZoneName;
            ComponentSequence = calendarEvent.Sequence;
            OrganizerDisplayName = calendarEvent.Organizer?.CommonName;
            OrganizerAddress = calendarEvent.Organizer?.Value.AbsoluteUri;
            ComponentIdentifier = calendarEvent.Uid;
            ComponentLastModified = calendarEvent.LastModified?.AsUtc.Ticks ?? 0;
            Method = calendarEvent.Calendar.Method;

            // Attendees get a fresh list here. Reminders are not created here; they are added to
            // the collection the base entity provides.
            Attendees = new List<CalendarAttendee>();
            foreach (var attendee in calendarEvent.Attendees)
            {
                var calendarAttendee = new CalendarAttendee
                {
                    DisplayName = attendee.CommonName,
                    Address = attendee.Value?.ToString(),
                    Type = attendee.Type,
                    Role = attendee.Role,
                    ParticipationStatus = attendee.ParticipationStatus,
                    DelegatedTo = attendee.DelegatedTo.ToList(),
                    DelegatedFrom = attendee.DelegatedFrom.ToList(),
                    Rsvp = attendee.Rsvp,
                    SentBy = attendee.SentBy?.ToString()
                };

                // The parameter name is matched ignoring case. The first match's value is taken,
                // and the result is null when the parameter is absent.
                calendarAttendee.SchedulingStatus = attendee.Parameters?.Where(p => string.Compare(p.Name, "SCHEDULE-STATUS", true) == 0)?.FirstOrDefault()?.Value;
                calendarAttendee.SchedulerType = attendee.Parameters?.Where(p => string.Compare(p.Name, "SCHEDULE-AGENT", true) == 0)?.FirstOrDefault()?.Value;
                Attendees.Add(calendarAttendee);
            }

            foreach (var alarm in calendarEvent.Alarms)
            {
                // A trigger is either an absolute DateTime or a relative Duration. The duration is
                // kept as whole seconds, so minus fifteen minutes becomes -900, and the int cast
                // drops any fraction.
                var reminder = new CalendarReminder
                {
                    Action = alarm.Action,
                    TriggerDateTime = alarm.Trigger.DateTime?.Value,
                    TriggerDuration = (int?)alarm.Trigger.Duration?.TotalSeconds,
                    Repeat = alarm.Repeat,
                    Description = alarm.Description
                };

                Reminders.Add(reminder);
            }
        }
    }
}
