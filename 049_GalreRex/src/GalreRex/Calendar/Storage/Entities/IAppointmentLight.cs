using System;
using GalreRex.Calendar.Domain;
using GalreRex.Calendar.Storage.Enums;
using GalreRex.Organizer.Common.Enums;
using GalreRex.Organizer.Common.Interfaces;

namespace GalreRex.Calendar.Storage.Entities;

/// <summary>
/// Reduced appointment shape. StartDate and EndDate are writable longs, while StartDateTime and
/// EndDateTime are read-only DateTime counterparts.
/// </summary>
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
