/*
 * Describes a lightweight calendar appointment. It takes account, uid and folder identity from its
 * base interfaces and adds text, timing and attendee data. Start and end can be set as long
 * values, while their DateTime forms, the sync flag, the type and the flags are read-only.
 */
using System;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Calendar.Storage.Entities;

public interface IAppointmentLight : IHasAccount, IHasUid, IHasFolderUId
{
    string Summary { get; set; }
    string Location { get; set; }
    RecurrenceFrequency Frequency { get; set; }
    long StartDate { get; set; }
    DateTime StartDateTime { get; }
    long EndDate { get; set; }
    DateTime EndDateTime { get; }
    SyncFlag SyncFlag { get; }
    int AttendeesCount { get; set; }
    ParticipationStatusLight? AttendeeStatus { get; set; }
    bool IsRecurring { get; }
    bool IsMeeting { get; }
    AppointmentLightType AppointmentType { get; }
    string ComponentIdentifier { get; }
    bool IsAllDay { get; }
}
