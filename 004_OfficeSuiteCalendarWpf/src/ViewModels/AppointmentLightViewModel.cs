using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

/// <summary>
/// A row of the calendar's search results: the light appointment it was built from, read as an
/// occurrence for the selection's details.
/// </summary>
public class AppointmentLightViewModel : IOccurrence
{
    private readonly AppointmentLight appointment;

    public AppointmentLightViewModel(AppointmentLight appointmentLight)
    {
        appointment = appointmentLight;
    }

    public Account Account => appointment.Account;

    public ulong Id => appointment.Id;

    public long RecurrenceId => appointment.RecurrenceId;

    public ulong FolderId => appointment.FolderId;

    public string Summary => appointment.Summary;

    public ParticipationStatus EventStatus => appointment.EventStatus;

    public bool IsMeeting => appointment.IsMeeting;

    public bool IsReadOnly => appointment.IsReadOnly;

    public OccurrenceType OccurrenceType => appointment.RecurrenceType switch
    {
        EventRecurrenceType.Overridden => OccurrenceType.Overridden,
        EventRecurrenceType.Recurring => OccurrenceType.Recurring,
        _ => OccurrenceType.Single
    };

    public ParticipationStatusLight? AttendeeStatus => appointment.AttendeeStatus;

    public string OrganizerAddress => appointment.OrganizerAddress;
}
