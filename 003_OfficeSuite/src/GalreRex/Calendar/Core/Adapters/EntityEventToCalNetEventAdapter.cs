/*
 * Maps one stored calendar event entity onto an Ical.Net event. Stored UTC times are converted
 * into the event's zones, and text fields, CLASS, TRANSP and STATUS are copied; the three enum
 * fields are uppercased. The organizer, attendees with their scheduling parameters, and reminders
 * as alarms follow. An entity with a non-zero RecurrenceId is treated as an exception instance: it
 * gets a RECURRENCE-ID, and GetTimeZones picks the recurrence-id zone for its start and end
 * conversion. The calendar adapter uses it for root and child events, passing itself as the parent
 * calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Adapters
{
    internal class EntityEventToCalNetEventAdapter : Ical.Net.CalendarComponents.CalendarEvent
    {
        /// <summary>
        /// Leaves every property at its base-class default.
        /// </summary>
        public EntityEventToCalNetEventAdapter()
        {
        }

        public EntityEventToCalNetEventAdapter(CalendarEvent entity, Ical.Net.Calendar calendar)
        {
            // DtStamp is cleared so the event carries no stamp value from construction.
            DtStamp = null;

            string startTimeZoneId;
            string endTimeZoneId;

            // Must run before any time conversion below, which uses the zones it picks.
            GetTimeZones(entity, out startTimeZoneId, out endTimeZoneId);

            // A creation date of 0 means none is stored, so CREATED is omitted.
            if (entity.CreationDate != 0)
            {
                var createdTime = entity.CreationDateTime.FromUtc(startTimeZoneId);
                Created = new CalDateTime(createdTime);
            }

            // The branch is chosen by the entity's own start zone, while the conversion uses the
            // zone picked by GetTimeZones.
            if (entity.StartDateTimeZoneId != null)
            {
                var startTime = entity.StartDateTime.FromUtc(startTimeZoneId);
                DtStart = new CalDateTime(startTime, startTimeZoneId);
                DtStart.HasTime = true;
            }
            else
            {
                // Without a zone the start is a date-only value, taken without conversion.
                DtStart = new CalDateTime(entity.StartDateTime);
                DtStart.HasTime = false;
            }

            if (entity.EndDateTimeZoneId != null)
            {
                var endTime = entity.EndDateTime.FromUtc(endTimeZoneId);
                DtEnd = new CalDateTime(endTime, endTimeZoneId);
                DtEnd.HasTime = true;
            }
            else
            {
                DtEnd = new CalDateTime(entity.EndDateTime);
                DtEnd.HasTime = false;
            }

            Summary = entity.Summary;
            Description = entity.Description;
            Location = entity.Location;
            // A null value leaves Categories null; "Work,Home" becomes two entries, split without
            // trimming.
            Categories = entity.Categories?.Split(',').ToList();

            // Default values are skipped so no CLASS is written; Private, for example, becomes
            // "PRIVATE".
            if (entity.ScheduleType != EventScheduleType.Default)
            {
                Class = entity.ScheduleType.ToString().ToUpper();
            }

            if (entity.Transparency != EventTransparency.Default)
            {
                Transparency = entity.Transparency.ToString().ToUpper();
            }

            if (entity.EventStatus != ParticipationStatus.None)
            {
                Status = entity.EventStatus.ToString().ToUpper();
            }

            //If this is an exception, add a record id
            if (entity.RecurrenceId != default(long))
            {
                // The recurrence id is converted with its own zone, independent of the start and
                // end zones.
                var recordId = entity.RecurrenceIdDateTime.FromUtc(entity.RecurrenceIdTimeZoneId);
                RecurrenceId = new CalDateTime(recordId, entity.RecurrenceIdTimeZoneId);
            }

            Sequence = entity.ComponentSequence;

            

            if (entity.OrganizerAddress != null)
            {
                Organizer = new Ical.Net.DataTypes.Organizer(entity.OrganizerAddress)
                {
                    CommonName = entity.OrganizerDisplayName
                };
            }

            Uid = entity.ComponentIdentifier;
            
            // Unlike CREATED, LAST-MODIFIED is set even when the stored value is zero.
            LastModified = new CalDateTime(entity.ComponentLastModifiedDateTime);


            // Attaches the event to the calendar passed in by the caller.
            Calendar = calendar;
            // Replaces any existing attendee list, so only the entity's attendees appear.
            Attendees = new List<Attendee>();
            foreach (var attendee in entity.Attendees)
            {
                // Address and SentBy must be absolute URIs, such as "mailto:" values, or the Uri
                // constructor throws.
                var calAttendee = new Attendee
                {
                    CommonName = attendee.DisplayName,
                    Value = new Uri(attendee.Address),
                    Type = attendee.Type,
                    Role = attendee.Role,
                    ParticipationStatus = attendee.ParticipationStatus,
                    Rsvp = attendee.Rsvp,
                    SentBy = attendee.SentBy != null ? new Uri(attendee.SentBy) : null,
                };
                // Delegation lists are assigned only when they hold at least one entry.
                if (attendee.DelegatedTo.ToList().Count > 0)
                {
                    calAttendee.DelegatedTo = attendee.DelegatedTo.ToList();
                }
                if (attendee.DelegatedFrom.ToList().Count > 0)
                {
                    calAttendee.DelegatedFrom = attendee.DelegatedFrom.ToList();
                }

                if (attendee.SchedulingStatus != null)
                {
                    // SCHEDULE-STATUS and SCHEDULE-AGENT are added as raw parameter values only
                    // when present.
                    calAttendee.Parameters.Add("SCHEDULE-STATUS", attendee.SchedulingStatus);
                }

                if(attendee.SchedulerType != null)
                {
                    calAttendee.Parameters.Add("SCHEDULE-AGENT", attendee.SchedulerType);
                }
                
                Attendees.Add(calAttendee);
            }

            foreach (var reminder in entity.Reminders)
            {
                // The trigger starts empty and is filled with an absolute time, a relative
                // duration, or both.
                var alarm = new Alarm
                {
                    Trigger = new Trigger(),
                    Action = reminder.Action,
                    Repeat = reminder.Repeat,
                    Description = reminder.Description
                };
                if (reminder.TriggerDateTime.HasValue)
                {
                    alarm.Trigger.DateTime = new CalDateTime(reminder.TriggerDateTime.Value);
                }
                if (reminder.TriggerDuration.HasValue)
                {
                    // The duration is stored in seconds: -900 becomes a trigger 15 minutes before
                    // the event.
                    alarm.Trigger.Duration = TimeSpan.FromSeconds(reminder.TriggerDuration.Value);
                }
                Alarms.Add(alarm);
            }
        }

        /// <summary>
        /// Regular events use their own start and end zones; an exception instance uses its
        /// recurrence-id zone for both.
        /// </summary>
        private void GetTimeZones(CalendarEvent entity, out string startTimeZoneId, out string endTimeZoneId)
        {
            if (entity.RecurrenceId == default(long))
            {
                startTimeZoneId = entity.StartDateTimeZoneId;
                endTimeZoneId = entity.EndDateTimeZoneId;
            }
            else
            {
                startTimeZoneId = entity.RecurrenceIdTimeZoneId;
                endTimeZoneId = entity.RecurrenceIdTimeZoneId;
            }
        }
    }
}
