/*
 * Builds a CalendarEvent from one PstAppointment in a single pass, with no state kept between
 * calls. Start and end times, time zone ids, cancellation status and a display reminder are copied
 * over, along with organizer, categories, attendees, text fields, privacy class, busy transparency
 * and priority. Attendees come from Helper.TryCreateAttendee, one per recipient, and busy states
 * from Helper.BusyStatusToScheduleTransparency.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Storage.Collections;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal class ImportPstCalendarEventFactory : IImportPstCalendarEventFactory
{
    public CalendarEvent Create(PstAppointment pstAppointment)
    {
        CalendarEvent calendarEvent = new CalendarEvent();
        // All-day events keep the raw ticks of the stored times and no time zone ids. Timed events
        // are converted to UTC ticks.
        if (pstAppointment.IsAllDayEvent)
        {
            calendarEvent.StartDate = pstAppointment.StartDateTime.Ticks;
            calendarEvent.EndDate = pstAppointment.EndDateTime.Ticks;
            calendarEvent.StartDateTimeZoneId = null;
            calendarEvent.EndDateTimeZoneId = null;
        }
        else
        {
            var tzi = pstAppointment.GetTimeZoneInfo();

            calendarEvent.StartDate = pstAppointment.StartDateTime.ToUniversalTime().Ticks;
            calendarEvent.EndDate = pstAppointment.EndDateTime.ToUniversalTime().Ticks;
            // Uses the start display zone's matching system zone when there is one, and otherwise
            // the appointment's own zone id. The end zone below is chosen the same way.
            calendarEvent.StartDateTimeZoneId = pstAppointment.GetTimeZoneDefinitionStartDisplayStructure()
                                                    ?.GetTimeZoneInfo()?.Id ?? tzi.Id;
            calendarEvent.EndDateTimeZoneId = pstAppointment.GetTimeZoneDefinitionEndDisplayStructure()
                                                        ?.GetTimeZoneInfo()?.Id ?? tzi.Id;
        }

        calendarEvent.CreationDate = pstAppointment.CreationTime.Ticks;

        // Only the Cancelled flag matters; any other meeting status leaves EventStatus as None.
        if ((pstAppointment.MeetingStatus).HasFlag(MeetingStatus.Cancelled))
        {
            calendarEvent.EventStatus = OfficeSuite.Organizer.Common.Enums.ParticipationStatus.Cancelled;
        }
        else
        {
            calendarEvent.EventStatus = OfficeSuite.Organizer.Common.Enums.ParticipationStatus.None;
        }

        if (pstAppointment.IsReminderSet)
        {
            // The trigger is a negative number of seconds before the start. For example, 15
            // minutes before gives TimeSpan.FromMinutes(-15), which is -900 seconds.
            calendarEvent.Reminders.Add(new CalendarReminder
            {
                Action = "DISPLAY",
                TriggerDuration = (int)TimeSpan.FromMinutes(-pstAppointment.ReminderMinutesBeforeStart).TotalSeconds
            });
        }

        calendarEvent.ComponentSequence = (int)pstAppointment.AppointmentSequence;

        // The organizer address is set only when "mailto:" plus the sender address is a
        // well-formed absolute URI. Otherwise OrganizerAddress keeps its default.
        if (!string.IsNullOrEmpty(pstAppointment.SenderEmailAddress) &&
            Uri.IsWellFormedUriString("mailto:" + pstAppointment.SenderEmailAddress, UriKind.Absolute))
        {
            calendarEvent.OrganizerAddress = new Uri("mailto:" + pstAppointment.SenderEmailAddress)
                .ToString();
        }
        
        if (!string.IsNullOrEmpty(pstAppointment.SenderName))
        {
            calendarEvent.OrganizerDisplayName = pstAppointment.SenderName;
        }

        if (pstAppointment.Categories != null)
        {
            var categories = pstAppointment.Categories.ToList();
            // The category list is converted to the storage collection, and its serialized form is
            // stored.
            SingleColumnStringCollection collection = (SingleColumnStringCollection)categories;
            calendarEvent.Categories = collection?.SerializedValue;
        }

        var participants = GetAttendees(pstAppointment);
        calendarEvent.Attendees.AddRange(participants);

        calendarEvent.Location = pstAppointment.Location;
        calendarEvent.Summary = pstAppointment.Subject;
        calendarEvent.Description = pstAppointment.Body;
        calendarEvent.ScheduleType = SensitivityToScheduleClass(pstAppointment.Sensitivity);
        // Transparency fields are only set when the appointment has a busy status. A null status
        // leaves the event's default unchanged.
        if (pstAppointment.BusyStatus != null)
        {
            calendarEvent.Transparency = Helper.BusyStatusToScheduleTransparency(pstAppointment.BusyStatus.Value);
        }

        if (pstAppointment.IntendedBusyStatus != null)
        {
            calendarEvent.IntendedTransparency = Helper.BusyStatusToScheduleTransparency(pstAppointment.IntendedBusyStatus.Value);
        }
        
        calendarEvent.ComponentIdentifier = pstAppointment.Uid;
        calendarEvent.ComponentLastModified = pstAppointment.LastModificationTime.Ticks; 
        // High is stored as 1, Normal as 5 and Low as 9. Any other importance becomes 0, so a
        // smaller non-zero number means more important.
        calendarEvent.Priority = pstAppointment.Importance switch
        {
            Importance.High => 1,
            Importance.Normal => 5,
            Importance.Low => 9,
            _ => 0
        };

        return calendarEvent;
    }

    /// <summary>
    /// Recipients for which TryCreateAttendee returns null are left out. The list keeps recipient
    /// order.
    /// </summary>
    private IReadOnlyList<CalendarAttendee> GetAttendees(PstAppointment pstAppointment)
    {
        List<CalendarAttendee> attendees = new List<CalendarAttendee>();
        foreach (var recipient in pstAppointment.Recipients)
        {
            CalendarAttendee? participant = Helper.TryCreateAttendee(recipient);
            if (participant != null)
            {
                attendees.Add(participant);
            }
        }

        return attendees;
    }
    
    /// <summary>
    /// Personal and Private both map to Private, Confidential to Confidential and Normal to Public.
    /// Anything else maps to None.
    /// </summary>
    protected static EventScheduleType SensitivityToScheduleClass(Sensitivity sensitivity)
    {
        var mapping = sensitivity switch
        {
            Sensitivity.Personal => EventScheduleType.Private,
            Sensitivity.Private => EventScheduleType.Private,
            Sensitivity.Confidential => EventScheduleType.Confidential,
            Sensitivity.Normal => EventScheduleType.Public,
            _ => EventScheduleType.None
        };

        return mapping;
    }
}
