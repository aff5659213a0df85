/*
 * Builds an Ical.Net event from a stored calendar event entity in one constructor pass. Time zones
 * are resolved first, then dates, text fields, status and priority values, online-meeting
 * extension properties, attendees, alarms, organizer and comment are copied across. Windows time
 * zone ids are turned into IANA ids, with UTC as the fallback. HTML bodies are stored both as
 * plain text and as alternative HTML properties. Attendees and reminders whose sync flag marks
 * them deleted are left out. AddAttendee and SetOrganizerAddress stay public so the builder can
 * replace attendees and the organizer after construction.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core.iCalendar;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Storage.Collections;
using DateTime = System.DateTime;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Core.Adapters;

using System;
using System.Collections.Generic;
using System.Linq;
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;
using DateTimeExtensions = OfficeSuite.Organizer.Core.DateTimeExtensions;

/// <summary>
/// Extends ExtendedCalendarEvent so the converted values land directly on the Ical.Net event
/// properties and its extension properties.
/// </summary>
internal class EventToCalNetAdapter : ExtendedCalendarEvent
{
    /// <summary>
    /// May be null; GetTimeZones logs through ?. so a missing logger only drops the error messages.
    /// </summary>
    private readonly ILogger logger;

    public EventToCalNetAdapter()
    {
    }

    public EventToCalNetAdapter(CalendarEvent entity, Calendar calendar, IHtmlToTextConverter htmlToTextConverter, ILogger logger)
    {
        // Assigned before GetTimeZones runs so that time zone lookup failures can be logged.
        this.logger = logger;

        // Both ids are resolved once here and reused for the creation, start and end times; for an
        // instance with a RecurrenceId both come from RecurrenceIdTimeZoneId.
        GetTimeZones(entity, out string? startTimeZoneId, out string? endTimeZoneId);

        // A zero CreationDate means none is stored, so Created stays unset; the creation time is
        // shown in the start time zone.
        if (entity.CreationDate != 0)
        {
            var creationDateTime = entity.CreationDateTime.FromUtc(startTimeZoneId);
            Created = new CalDateTime(creationDateTime);
        }
        
        // The check is on the stored id, but the value uses the resolved id, which may be the UTC
        // fallback or the recurrence zone; without a stored id the raw StartDate ticks become a
        // value with no TZID.
        if (entity.StartDateTimeZoneId != null)
        {
            var startDateTime = entity.StartDateTime.FromUtc(startTimeZoneId);
            DtStart = new CalDateTime(startDateTime, startTimeZoneId, true);
        }
        else
        {
            DtStart = new CalDateTime(new DateTime(entity.StartDate, DateTimeKind.Unspecified), false);
        }

        // Same rule as the start, using the end zone id and the raw EndDate ticks.
        if (entity.EndDateTimeZoneId != null)
        {
            var endDateTime = entity.EndDateTime.FromUtc(endTimeZoneId);
            DtEnd = new CalDateTime(endDateTime, endTimeZoneId, true);
        }
        else
        {
            DtEnd = new CalDateTime(new DateTime(entity.EndDate, DateTimeKind.Unspecified), false);
        }
        
        Summary = entity.Summary;
        if (entity.Description != null)
        {
            // The plain-text DESCRIPTION is derived from the stored HTML with CRLF turned into LF;
            // the HTML itself goes into X_ALT_DESC below.
            Description = htmlToTextConverter.Convert(entity.Description)?.Replace("\r\n", "\n");
        }

        Location = entity.Location;
        // Categories are stored as one string column; the cast turns it into a collection, and a
        // null result leaves Categories null.
        var categories = (SingleColumnStringCollection)entity.Categories;
        Categories = categories != null ? categories.ToList() : null;
        if (entity.ScheduleType != EventScheduleType.None)
        {
            // The enum member name is written upper-cased as CLASS; None writes nothing.
            Class = entity.ScheduleType.ToString().ToUpper();
        }

        if (entity.Transparency != EventTransparency.None)
        {
            // TRANSP only allows TRANSPARENT or OPAQUE, so any other set value is written as
            // OPAQUE, while the busy-status extension below receives the original value.
            var transparency = entity.Transparency == EventTransparency.Transparent ? entity.Transparency : EventTransparency.Opaque;
            Transparency = transparency.ToString().ToUpper();
            var transparencyStatus = iCalendarProperties.GetTransparencyStatusExtended(entity.Transparency);
            AddProperty("X-MICROSOFT-CDO-BUSYSTATUS", transparencyStatus);
        }
        
        // Written independently of Transparency, so it can appear even when Transparency is None.
        if (entity.IntendedTransparency != EventTransparency.None)
        {
            var intendedTransparencyStatus = iCalendarProperties.GetTransparencyStatusExtended(entity.IntendedTransparency);
            AddProperty("X-MICROSOFT-CDO-INTENDEDSTATUS", intendedTransparencyStatus);
        }

        var alternativeDescriptionHtml = iCalendarProperties.GetAlternativeDescriptionHtml(entity.Description);
        X_ALT_DESC = alternativeDescriptionHtml;

        if (entity.EventStatus != ParticipationStatus.None)
        {
            Status = entity.EventStatus.ToString().ToUpper();
        }

        // A non-zero RecurrenceId marks one changed instance of a series; its time is converted
        // from UTC in the recurrence's own zone.
        if (entity.RecurrenceId != 0)
        {
            var recurrenceId = entity.RecurrenceIdDateTime.FromUtc(entity.RecurrenceIdTimeZoneId);
            RecurrenceId = new CalDateTime(recurrenceId, entity.RecurrenceIdTimeZoneId);
        }

        Sequence = entity.ComponentSequence;
        Uid = entity.ComponentIdentifier;
        LastModified = new CalDateTime(entity.ComponentLastModifiedDateTime);
        Priority = entity.Priority;
        // Maps iCalendar PRIORITY to the importance extension: 0 or 5 gives 1, 1 to 4 gives 2,
        // above 5 gives 0; e.g. Priority 3 yields 2. A negative priority leaves the extension
        // unset.
        if (entity.Priority == 0 || entity.Priority == 5)
        {
            X_MICROSOFT_CDO_IMPORTANCE = 1;
        }
        else if (entity.Priority > 0 && entity.Priority < 5)
        {
            X_MICROSOFT_CDO_IMPORTANCE = 2;
        }
        else if (entity.Priority > 5)
        {
            X_MICROSOFT_CDO_IMPORTANCE = 0;
        }

        // The online-meeting extensions are written only when a join URL exists, and each value
        // goes under two or three property names.
        if (!string.IsNullOrEmpty(entity.OnlineMeetingJoinUrl))
        {
            X_ONLINE_MEETING = entity.OnlineMeetingJoinUrl;
            X_MAILCLIENT_ONLINE_MEETING = entity.OnlineMeetingJoinUrl;
            X_MICROSOFT_SKYPETEAMSMEETINGURL = entity.OnlineMeetingJoinUrl;
            X_MICROSOFT_SKYPETEAMSPROPERTIES = entity.OnlineMeetingProperties;
            X_ONLINE_MEETING_PROPERTIES = entity.OnlineMeetingProperties;
            X_ONLINE_MEETING_UPDATE = entity.OnlineMeetingUpdateUrl;
            X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL = entity.OnlineMeetingUpdateUrl;
            X_MICROSOFT_ONLINEMEETINGCONFLINK = entity.OnlineMeetingConfLink;
            X_ONLINE_MEETING_CONFLINK = entity.OnlineMeetingConfLink;
        }

        // Starts from an empty list so that only non-deleted attendees appear, each converted
        // through AddAttendee.
        Attendees = new List<Attendee>();
        foreach (var calendarAttendee in entity.Attendees
                     .Where(a => !a.SyncFlag.HasFlag(SyncFlag.Deleted)))
        {
            AddAttendee(calendarAttendee);
        }

        // Each non-deleted reminder becomes an alarm; an absolute trigger time and a relative
        // duration are each copied when present, so the trigger may carry either or both.
        foreach (var reminder in entity.Reminders
                     .Where(r => !r.SyncFlag.HasFlag(SyncFlag.Deleted)))
        {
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

            if (reminder.TriggerDurationTimeSpan.HasValue)
            {
                alarm.Trigger.Duration = Ical.Net.DataTypes.Duration.FromTimeSpanExact(reminder.TriggerDurationTimeSpan.Value);
            }

            Alarms.Add(alarm);
        }

        // A null organizer address leaves Organizer unset.
        SetOrganizerAddress(entity.OrganizerAddress, entity.OrganizerDisplayName);

        // Follows the description pattern: HTML in X_ALT_COMMENT, plain text in COMMENT; an empty
        // plain-text result adds no COMMENT.
        if (entity.Comment != null)
        {
            X_ALT_COMMENT = iCalendarProperties.GetAlternativeDescriptionHtml(entity.Comment);
            var comment = htmlToTextConverter.Convert(entity.Comment)?.Replace("\r\n", "\n");
            if (!string.IsNullOrEmpty(comment))
            {
                Comments.Add(comment);
            }
        }
    }

    /// <summary>
    /// Converts one stored attendee and appends it to Attendees without checking for duplicates.
    /// new Uri throws when Address is null or not an absolute URI, which aborts the whole
    /// conversion when called from the constructor.
    /// </summary>
    public void AddAttendee(CalendarAttendee entityAttendee)
    {
        var attendee = new Attendee
        {
            CommonName = entityAttendee.DisplayName,
            Value = new Uri(entityAttendee.Address),
            Type = entityAttendee.Type,
            Role = entityAttendee.Role,
            ParticipationStatus = entityAttendee.ParticipationStatus,
            Rsvp = entityAttendee.Rsvp,
            SentBy = entityAttendee.SentBy != null ? new Uri(entityAttendee.SentBy) : null,
        };

        // Delegation lists are stored as single-column strings and expanded into lists through the
        // collection cast.
        if (!string.IsNullOrEmpty(entityAttendee.DelegatedTo))
        {
            var delegatedTo = (SingleColumnStringCollection)entityAttendee.DelegatedTo;
            attendee.DelegatedTo = delegatedTo.ToList();
        }

        if (!string.IsNullOrEmpty(entityAttendee.DelegatedFrom))
        {
            var delegatedFrom = (SingleColumnStringCollection)entityAttendee.DelegatedFrom;
            attendee.DelegatedFrom = delegatedFrom.ToList();
        }

        if (entityAttendee.SchedulingStatus != null)
        {
            attendee.Parameters.Add("SCHEDULE-STATUS", entityAttendee.SchedulingStatus);
        }

        // Every attendee gets SCHEDULE-AGENT=CLIENT, which under RFC 6638 tells servers that the
        // client sends the scheduling messages itself.
        attendee.Parameters.Add("SCHEDULE-AGENT", "CLIENT");

        Attendees.Add(attendee);
    }

    /// <summary>
    /// A null address does nothing, so an existing Organizer is kept; the builder's RemoveOrganizer
    /// is the way to clear it.
    /// </summary>
    public void SetOrganizerAddress(string organizerAddress, string organizerDisplayName)
    {
        if (organizerAddress != null)
        {
            Organizer = new Organizer(organizerAddress)
            {
                CommonName = organizerDisplayName
            };
        }
    }
    
    /// <summary>
    /// For a master or single event (RecurrenceId 0) each stored Windows id is converted to an IANA
    /// id, and a failed lookup falls back to UTC and logs summary, identifiers and folder. For an
    /// instance with a RecurrenceId, both ids are the recurrence zone, or UTC when that is null.
    /// </summary>
    private void GetTimeZones(CalendarEvent entity, out string? startTimeZoneId, out string? endTimeZoneId)
    {
        if (entity.RecurrenceId == 0)
        {
            // Interpret the string time zone id (from a UWP application) and set the TZID parameter so that it is supported on other clients.
            if (DateTimeExtensions.TryGetIanaTimeZoneFromWindowsTimeZoneId(entity.StartDateTimeZoneId, out var convertedStartTimeZoneId))
            {
                startTimeZoneId = convertedStartTimeZoneId;
            }
            else
            {
                startTimeZoneId = "UTC";
                logger?.LogError($"{nameof(EventToCalNetAdapter)}: Could not find start timezone with id {entity.StartDateTimeZoneId} for event with Summary {entity.Summary}; Component Identifier {entity.ComponentIdentifier}; FolderId {entity.FolderId}; RemoteId {entity.RemoteId}");
            }

            endTimeZoneId = entity.EndDateTimeZoneId;
            if (DateTimeExtensions.TryGetIanaTimeZoneFromWindowsTimeZoneId(entity.EndDateTimeZoneId, out var convertedEndTimeZoneId))
            {
                endTimeZoneId = convertedEndTimeZoneId;
            }
            else
            {
                endTimeZoneId = "UTC";
                logger?.LogError($"{nameof(EventToCalNetAdapter)}: Could not find end timezone with id {entity.EndDateTimeZoneId} for event with Summary {entity.Summary}; Component Identifier {entity.ComponentIdentifier}; FolderId {entity.FolderId}; RemoteId {entity.RemoteId}");
            }
        }
        else
        {
            startTimeZoneId = entity.RecurrenceIdTimeZoneId ?? "UTC";
            endTimeZoneId = entity.RecurrenceIdTimeZoneId ?? "UTC";
        }
    }
}
