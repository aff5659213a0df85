/*
 * Classifies a light appointment from its recurrence frequency and attendee count.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Storage.Utils;

public static class AppointmentLightHelper
{
    /// <summary>
    /// Recurrence takes precedence over attendees: any frequency other than None gives Recurring
    /// even when there are attendees, None with one or more attendees gives Meeting, and None with
    /// zero gives Event.
    /// </summary>
    public static AppointmentLightType GetAppointmentLightType(RecurrenceFrequency frequency, int attendeesCount)
    {
        var appType = AppointmentLightType.Event;
        if (frequency != RecurrenceFrequency.None)
        {
            appType = AppointmentLightType.Recurring;
        }
        else if (IsMeeting(attendeesCount))
        {
            appType = AppointmentLightType.Meeting;
        }

        return appType;
    }

    public static bool IsRecurring(RecurrenceFrequency frequency)
    {
        return frequency != RecurrenceFrequency.None;
    }

    public static bool IsMeeting(int attendeesCount)
    {
        return attendeesCount > 0;
    }
}
