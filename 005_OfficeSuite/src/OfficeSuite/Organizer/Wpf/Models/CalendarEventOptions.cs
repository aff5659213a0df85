namespace OfficeSuite.Organizer.Wpf.Models;

/// <summary>
/// How an invitee answers an invitation: without a reply, with an edited reply, or with a standard
/// reply.
/// </summary>
public enum InviteeResponsePreference
{
    NoResponse, // send No response
    EditResponse,   // Edit response
    SendResponse    // send a response
}

/// <summary>
/// Choose means the user is asked at delete time.
/// </summary>
public enum DeleteEventResponsePreference
{
    Choose,
    NoResponse,
    SendResponse,
}

/// <summary>
/// Flags, so values can be combined, for example Choose | Occurrence is 1 + 4 = 5; None has no zero
/// member.
/// </summary>
[Flags]
public enum RecurrencePreference
{
    Choose = 1,
    Recurrence = 1 << 1,
    Occurrence = 1 << 2,
}
