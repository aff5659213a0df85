/*
 * Builds a storage-side calendar event from a schedule-view appointment by copying its fields in
 * the constructor. Timed appointments get their start and end converted from local time to UTC
 * ticks and tagged with IANA zone ids; if a conversion throws, it is logged and the raw local
 * ticks are kept. All-day appointments keep raw ticks and no zone. Invitees are deduplicated by
 * lower-cased address and become attendees with "mailto:"-prefixed addresses, reminders become
 * display reminders, and the show-as value is mapped to a transparency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Storage.Collections;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Calendar.Wpf;

/// <summary>
/// Keeps the source appointment and logger after construction; the appointment is read again by the
/// transparency lookup.
/// </summary>
class TelerikToEventAdapter : CalendarEvent
{
    private readonly CalendarAppointment _calendarAppointment;
    private readonly ILogger _logger;

    internal TelerikToEventAdapter(CalendarAppointment calendarAppointment, int folderId,
        ILogger logger) : base()
    {
        _calendarAppointment = calendarAppointment;
        _logger = logger;

        ComponentIdentifier = calendarAppointment.ComponentIdentifier;
        UniqueIdentifier = calendarAppointment.UniqueIdentifier;
        Id = calendarAppointment.DatabaseIdentifier;
        FolderId = folderId;
        Summary = calendarAppointment.Subject;
        Description = calendarAppointment.Body;
        Location = calendarAppointment.Location;
        Categories = calendarAppointment.Categories?.ToList();
        EventStatus = calendarAppointment.EventStatus;
        // Here an appointment is marked Occurrence only when it is flagged as one; the dataset
        // adapter sets series master and override types after construction.
        RecurrenceType = calendarAppointment.IsRecurrenceTypeOccurrence
            ? EventRecurrenceType.Occurrence
            : EventRecurrenceType.None;
        OrganizerAddress = calendarAppointment.OrganizerAddress;
        OrganizerDisplayName = calendarAppointment.OrganizerDisplayName;

        // All-day events are stored as floating dates, with no zone id and unconverted ticks, and
        // the end taken from TrueEndDateTime rather than End.
        if (calendarAppointment.IsAllDayEvent)
        {
            StartDateTimeZoneId = null;
            EndDateTimeZoneId = null;
            StartDate = calendarAppointment.Start.Ticks;
            EndDate = calendarAppointment.TrueEndDateTime.Ticks;
        }
        else
        {
            // Because of the fallback, a bad conversion never stops construction, but the stored
            // ticks are then local rather than UTC.
            try
            {
                StartDate = calendarAppointment.Start.FromLocalToUtcTimeZone().Ticks;
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Debug, $"Converting StartDate from {calendarAppointment.Start} to UTC timezone failed.");
                _logger.Log(LogType.Error, ex.Message);

                StartDate = calendarAppointment.Start.Ticks;
            }

            try
            {
                EndDate = calendarAppointment.End.FromLocalToUtcTimeZone().Ticks;
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Debug, $"Converting EndDate from {calendarAppointment.End} to UTC timezone failed.");
                _logger.Log(LogType.Error, ex.Message);

                EndDate = calendarAppointment.End.Ticks;
            }

            // Keeps the appointment's original IANA zone when it has one; otherwise it maps the
            // machine's Windows zone id to IANA.
            StartDateTimeZoneId = calendarAppointment.OriginalIanaStartTimeZone ??
                                  TimeZoneInfo.Local.Id.GetIanaTimeZoneFromWindowsTimeZoneId();

            EndDateTimeZoneId = calendarAppointment.OriginalIanaEndTimeZone ??
                                TimeZoneInfo.Local.Id.GetIanaTimeZoneFromWindowsTimeZoneId();
        }


        Attendees = calendarAppointment.Invitees?.GroupBy(a => a.EmailAddress?.ToLower())
            .Select(g => g.First())
            .Select(x =>
                new CalendarAttendee
                {
                    Address = FilterEmail(x.EmailAddress),
                    ParticipationStatusEnum = InviteeStateTypeToParticipationStatus(x.State),
                    RoleEnum = x.Role,
                    DisplayName = x.DisplayName,
                    Rsvp = x.RequiresResponse,
                    TypeEnum = x.Type,
                    DelegatedTo = x.DelegatedTo.ToList(),
                    DelegatedFrom = x.DelegatedFrom.ToList(),
                    SentBy = x.SentBy,
                    SchedulingStatus = x.SchedulingStatus,
                    SchedulerTypeEnum = x.SchedulerType,
                    AttendeeOrder = x.Order
                }).ToList() ?? new List<CalendarAttendee>();
        // Each reminder keeps its id and offset, always gets the DISPLAY action and an empty
        // description, and a null list yields an empty list.
        Reminders = calendarAppointment.Reminders?.Select(x =>
            new CalendarReminder
            {
                Id = x.ReminderId,
                TriggerDurationTimeSpan = x.Offset,
                Action = "DISPLAY",
                Description = string.Empty
            }).ToList() ?? new List<CalendarReminder>();
        // ORs the flag in so that other bits already in SyncFlag are kept.
        if (calendarAppointment.HasReschedulingChanges)
        {
            SyncFlag |= SyncFlag.ContainsStateChanges;
        }

        Transparency = GetTransparency(calendarAppointment.ShowAs);
        // The intended transparency starts out equal to the mapped one.
        IntendedTransparency = Transparency;
        ScheduleType = calendarAppointment.ScheduleType;
        ComponentLastModified = calendarAppointment.LastModified;
        Priority = calendarAppointment.Priority;
    }

    /// <summary>
    /// Maps each named show-as value to the transparency of the same name; any other value gives
    /// None.
    /// </summary>
    EventTransparency GetTransparency(AppointmentShowAsType showAs)
    {
        switch (_calendarAppointment.ShowAs)
        {
            case AppointmentShowAsType.Busy:
                return EventTransparency.Busy;
            case AppointmentShowAsType.Free:
                return EventTransparency.Free;
            case AppointmentShowAsType.Tentative:
                return EventTransparency.Tentative;
            case AppointmentShowAsType.OutOfOffice:
                return EventTransparency.OutOfOffice;
            case AppointmentShowAsType.WorkingElsewhere:
                return EventTransparency.WorkingElsewhere;
            default:
                return EventTransparency.None;
        }
    }

    /// <summary>
    /// Delegates to the shared extension conversion so invitee states map the same way everywhere.
    /// </summary>
    private ParticipationStatus InviteeStateTypeToParticipationStatus(AppointmentInviteeStateType state)
    {
        return state.ToParticipationStatus();
    }

    /// <summary>
    /// Prefixes "mailto:" unless already present in any case, so "MAILTO:a@b" is left unchanged and
    /// "a@b" becomes "mailto:a@b". A null address is returned as null.
    /// </summary>
    private string FilterEmail(string email)
    {
        if (email != null && !email.ToLower().StartsWith("mailto:", StringComparison.InvariantCultureIgnoreCase))
        {
            return $"mailto:{email}";
        }

        return email;
    }

}
