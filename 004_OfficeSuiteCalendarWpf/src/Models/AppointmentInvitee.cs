/*
 * Holds one invitee of an appointment: address, display name, role, type, response and scheduling
 * details, delegation lists and an Order value. State starts as None. The constructor gives both
 * delegation lists empty collections, so callers can add to them without a null check.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

using System.Collections.Generic;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Wpf.Enums;

public class AppointmentInvitee
{
    public AppointmentInviteeStateType State { get; set; } = AppointmentInviteeStateType.None;

    public AppointmentInvitee()
    {
        this.DelegatedTo = new List<string>();
        this.DelegatedFrom = new List<string>();
    }

    public string EmailAddress { get; set; }

    public CalendarAttendeeRole Role { get; set; }
    public string DisplayName { get; set; }
    public bool RequiresResponse { get; set; }
    public CalendarAttendeeType Type { get; set; }
    public ICollection<string> DelegatedTo { get; set; }
    public ICollection<string> DelegatedFrom { get; set; }
    public string SentBy { get; set; }
    public string SchedulingStatus { get; set; }
    public AgentSchedulerType SchedulerType { get; set; }
    public int Order { get; set; }
}
