using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Organizer.Wpf.Extensions;

/// <summary>
/// Provides extension methods to work with Notifications.EventNotificationData and Notifications.EventNotification.
/// </summary>
public static class EditEventParamsExtensions
{
    /// <summary>
    /// For a Recurrence preference the event is replaced by a new item that keeps only Account and
    /// EventId and sets RecurrenceId to 0, so the operation targets the whole series rather than
    /// one occurrence. Any other fields of the input are not carried over. For any other preference
    /// the same instance is returned, not a copy.
    /// </summary>
    private static EventNotificationData ToRecurrencePreferenceEventData(this EventNotificationData eventData, RecurrencePreference recurrencePreference)
    {
        var result = eventData;
        if (recurrencePreference == RecurrencePreference.Recurrence)
        {
            result = new EventNotificationData()
            {
                Account = eventData.Account,
                EventId = eventData.EventId,
                RecurrenceId = 0,
            };
        }

        return result;
    }

    /// <summary>
    /// A null sequence yields null, but an empty sequence yields a notification with an empty
    /// Events list. The list is materialised here, so later changes to the source sequence do not
    /// reach the notification.
    /// </summary>
    private static TNotification? GetEventNotification<TNotification>(this IEnumerable<EventNotificationData>? eventData, RecurrencePreference recurrencePreference) where TNotification : EventNotification, new()
    {
        TNotification? result = null;
        if (eventData is not null)
        {
            result = new TNotification()
            {
                Events = eventData.Select(e => e.ToRecurrencePreferenceEventData(recurrencePreference)).ToList(),
            };
        }

        return result;
    }

    /// <summary>
    /// The single-item form wraps the event in a one-element Events list; null input gives a null
    /// notification.
    /// </summary>
    private static TNotification? GetEventNotification<TNotification>(this EventNotificationData? eventData, RecurrencePreference recurrencePreference) where TNotification : EventNotification, new()
    {
        TNotification? result = null;
        if (eventData is not null)
        {
            result = new TNotification()
            {
                Events = [eventData.ToRecurrencePreferenceEventData(recurrencePreference)],
            };
        }

        return result;
    }

    /// <summary>
    /// Adds the preference to the notification itself, so receivers know both the adjusted
    /// RecurrenceId and which scope was chosen. Callers must handle a null result when the input is
    /// null.
    /// </summary>
    private static TNotification? GetManipulateEventNotification<TNotification>( this EventNotificationData? eventData, RecurrencePreference recurrencePreference) where TNotification : EventNotification, new()
    {
        var result = GetEventNotification<TNotification>(eventData, recurrencePreference);
        if (result is not null)
        {
            result.RecurrencePreference = recurrencePreference;
        }

        return result;
    }

    /// <summary>
    /// Same as the single-item overload, applied to a batch; every event in the batch gets the same
    /// preference.
    /// </summary>
    private static TNotification? GetManipulateEventNotification<TNotification>( this IEnumerable<EventNotificationData>? eventData,  RecurrencePreference recurrencePreference) where TNotification : EventNotification, new()
    {
        var result = GetEventNotification<TNotification>(eventData, recurrencePreference);
        if (result is not null)
        {
            result.RecurrencePreference = recurrencePreference;
        }

        return result;
    }

    /// <summary>
    /// Converts an EventNotificationData to EditEventNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An EditEventNotification containing the event data and recurrence preference.</returns>
    public static EditEventNotification? GetEditEventNotification(this EventNotificationData eventData, RecurrencePreference recurrencePreference)
    {
        // The public parameter is non-nullable, but a null passed anyway returns null instead of
        // throwing.
        return GetManipulateEventNotification<EditEventNotification>(eventData,recurrencePreference);
    }

    /// <summary>
    /// Converts an IEnumerable of EventNotificationData to EditEventNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An EditEventNotification containing the event data and recurrence preference.</returns>
    public static EditEventNotification? GetEditEventNotification(this IEnumerable<EventNotificationData> eventData, RecurrencePreference recurrencePreference)
    {
        return GetManipulateEventNotification<EditEventNotification>(eventData, recurrencePreference);
    }

    /// <summary>
    /// Converts an EventNotificationData to ProposeNewTimeNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An ProposeNewTimeNotification containing the event data and recurrence preference.</returns>
    public static ProposeNewTimeNotification? GetProposeEventNotification(this EventNotificationData eventData, RecurrencePreference recurrencePreference)
    {
        return GetManipulateEventNotification<ProposeNewTimeNotification>(eventData, recurrencePreference);
    }

    /// <summary>
    /// Converts an IEnumerable of EventNotificationData to ProposeNewTimeNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An ProposeNewTimeNotification containing the event data and recurrence preference.</returns>
    public static ProposeNewTimeNotification? GetProposeEventNotification(this IEnumerable<EventNotificationData> eventData, RecurrencePreference recurrencePreference)
    {
        return GetManipulateEventNotification<ProposeNewTimeNotification>(eventData, recurrencePreference);
    }

    /// <summary>
    /// Converts input parameters to a DeleteEventNotification.
    /// </summary>
    /// <param name="eventParams">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <param name="responseType">The response type.</param>
    /// <returns>A DeleteEventNotification containing the provided parameters.</returns>
    public static DeleteEventNotification? GetDeleteEventNotification(this EventNotificationData eventParams, RecurrencePreference recurrencePreference, DeleteEventResponsePreference responseType)
    {
        // ResponseType is set only after construction succeeds; a null input returns null and the
        // response type is dropped.
        var notification = GetManipulateEventNotification<DeleteEventNotification>(eventParams, recurrencePreference);
        if(notification != null)
        {
            notification.ResponseType = responseType;
        }

        return notification;
    }

    /// <summary>
    /// Converts input parameters to a DeleteEventNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <param name="responseType">The response type.</param>
    /// <returns>A DeleteEventNotification containing the provided parameters.</returns>
    public static DeleteEventNotification? GetDeleteEventNotification(this IEnumerable<EventNotificationData> eventData, RecurrencePreference recurrencePreference, DeleteEventResponsePreference responseType)
    {
        var notification = GetManipulateEventNotification<DeleteEventNotification>(eventData, recurrencePreference);
        if (notification is not null)
        {
            notification.ResponseType = responseType;
        }

        return notification;
    }

    /// <summary>
    /// Converts an EventNotificationData to ForwardEventNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An ForwardEventNotification containing the event data and recurrence preference.</returns>
    public static ForwardEventNotification? GetForwardEventNotification(this EventNotificationData eventData, RecurrencePreference recurrencePreference)
    {
        return GetManipulateEventNotification<ForwardEventNotification>(eventData, recurrencePreference);
    }

    /// <summary>
    /// Converts an IEnumerable of EventNotificationData to ForwardEventNotification.
    /// </summary>
    /// <param name="eventData">The event notification data.</param>
    /// <param name="recurrencePreference">The recurrence preference.</param>
    /// <returns>An ForwardEventNotification containing the event data and recurrence preference.</returns>
    public static ForwardEventNotification? GetForwardEventNotification(this IEnumerable<EventNotificationData> eventData, RecurrencePreference recurrencePreference)
    {
        return GetManipulateEventNotification<ForwardEventNotification>(eventData, recurrencePreference);
    }

    /// <summary>
    /// Converts input parameters to a ReplyToEventNotification.
    /// </summary>
    /// <param name="eventData">The EventNotificationData containing account info, email UID, event ID, optional recurrence ID.</param>
    /// <param name="recurrencePreference">The user's recurrence preference.</param>
    /// <param name="response">The participation status.</param>
    /// <param name="responseType">The response type.</param>
    /// <returns>A ReplyToEventNotification containing the provided parameters.</returns>
    public static ReplyToEventNotification? GetReplyToEventNotification(this EventNotificationData eventData, RecurrencePreference recurrencePreference, AppointmentInviteeStateType response, InviteeResponsePreference responseType)
    {
        // Response and ResponseType are applied only when a notification was built. Every event in
        // the notification shares one response.
        var notification = GetManipulateEventNotification<ReplyToEventNotification>(eventData, recurrencePreference);
        if(notification != null)
        {
            notification.Response = response;
            notification.ResponseType = responseType;
        }

        return notification;
    }

    /// <summary>
    /// Converts input parameters to a ReplyToEventNotification.
    /// </summary>
    /// <param name="eventData">The EventNotificationData containing account info, email UID, event ID, optional recurrence ID.</param>
    /// <param name="recurrencePreference">The user's recurrence preference.</param>
    /// <param name="response">The participation status.</param>
    /// <param name="responseType">The response type.</param>
    /// <returns>A ReplyToEventNotification containing the provided parameters.</returns>
    public static ReplyToEventNotification? GetReplyToEventNotification(this IEnumerable<EventNotificationData> eventData, RecurrencePreference recurrencePreference, AppointmentInviteeStateType response, InviteeResponsePreference responseType)
    {
        // For a batch, the single Response and ResponseType apply to every event; an empty batch
        // still yields a notification carrying them.
        var notification = GetManipulateEventNotification<ReplyToEventNotification>(eventData, recurrencePreference);
        if (notification is not null)
        {
            notification.Response = response;
            notification.ResponseType = responseType;
        }

        return notification;
    }
}
