/*
 * Info messages about a mail or meeting: flag and importance marks, invitation and
 * counter-proposal responses, cancellations, recurrence exceptions, display problems and a failed
 * outbox message. There is no None member, and Important is 0, so an unset value reads as
 * Important.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum InfoMessage
{
    Important,
    Flagged,
    EventNotFound,
    EventRescheduled,
    EventUpdated,
    EventUpdateNotAppliedYet,
    YouAreNotAttendee,
    PleaseRespond,
    InvitationResponded,
    InvitationAcceptedByYou,
    InvitationTentativelyAcceptedByYou,
    InvitationDeclinedByYou,
    InvitationNewTimeProposed,
    InvitationNewTimeProposedByYou,
    CounterAccepted,
    CounterAcceptedByYou,
    EventCancelled,
    EventCancelledByYou,
    YouAreOrganizerNoActionRequired,
    CounterDeclinedByYou,
    CounterDeclined,
    RecurrenceException,
    MeetingDataCannotBeDisplayed,
    ReceivedBeforeAccountAdded,
    NoCalendarConnected,
    AppointmentTimeZoneConvertedToLocalTime,
    AppointmentYouHaventSentThisMeetingInvitationYet,
    AppointmentNoResponsesHaveBeenReceivedForThisMeeting,
    LowImportance,
    FailedOutboxMessage,
}
