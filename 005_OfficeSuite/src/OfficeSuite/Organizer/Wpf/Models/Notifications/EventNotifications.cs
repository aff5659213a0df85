using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
    /// <summary>
    /// One stored event (or, with a recurrence id, one occurrence of it) that a notification acts on.
    /// </summary>
    public class EventNotificationData
    {
        public Account Account { get; set; }

        public ulong EventId { get; set; }

        public long RecurrenceId { get; set; }
    }

    /// <summary>
    /// Asks for something to be done with the given events, for the occurrence or the series as
    /// RecurrencePreference says.
    /// </summary>
    public class EventNotification : Notification
    {
        public IReadOnlyList<EventNotificationData> Events { get; set; }

        public RecurrencePreference RecurrencePreference { get; set; }

        /// <summary>
        /// The events once each: the first entry for an event id within an account is kept.
        /// </summary>
        public IEnumerable<EventNotificationData> UniqueEvents =>
            Events.GroupBy(e => (e.Account, e.EventId)).Select(g => g.First());
    }

    public class EditEventNotification : EventNotification
    {
    }

    public class ProposeNewTimeNotification : EventNotification
    {
        /// <summary>
        /// The answer of the propose-new-time window, handed back by the proposer.
        /// </summary>
        public ProposeNewTimeResult Result { get; set; }
    }

    public class ForwardEventNotification : EventNotification
    {
    }

    public class DeleteEventNotification : EventNotification
    {
        public DeleteEventResponsePreference ResponseType { get; set; }

        /// <summary>
        /// A delete asks before it removes a single event unless the caller says otherwise.
        /// </summary>
        public bool AskForConfirmation { get; set; } = true;

        public DeleteEventResult Result { get; set; }
    }

    public class ReplyToEventNotification : EventNotification
    {
        public AppointmentInviteeStateType Response { get; set; }

        public InviteeResponsePreference ResponseType { get; set; }
    }

    /// <summary>
    /// Asks for the calendar to show the given event on its start date.
    /// </summary>
    public class SelectEventNotification : EventNotification
    {
        public DateTime StartDate { get; set; }
    }
}
