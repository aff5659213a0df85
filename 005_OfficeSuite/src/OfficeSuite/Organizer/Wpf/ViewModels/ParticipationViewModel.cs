/*
 * Holds one event notification, the user's participation status and whether they have already
 * responded, and builds reply requests from them. Each reply property creates a new
 * ReplyToEventNotification for a single occurrence, carrying the current status and differing only
 * in response type. EditResponseCommand raises the ReplyToEvent interaction with its notification
 * parameter and then invokes the callback given to the constructor.
 */
using QuareFen;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public class ParticipationViewModel : BindableBase
    {
        private EventNotificationData eventData;
        private AppointmentInviteeStateType participationStatus;
        private bool hasResponded;

        public InteractionRequest<ReplyToEventNotification> ReplyToEvent { get; } = new();

        public ParticipationViewModel(EventNotificationData manipulateEventData,
                                      AppointmentInviteeStateType participationStatus,
                                      bool hasResponded,
                                      System.Action callback)
        {
            EventData = manipulateEventData;
            ParticipationStatus = participationStatus;
            HasResponded = hasResponded;

            // The interaction is started and not awaited, so the callback runs right after it is
            // raised, not after it completes. Errors from the interaction go to
            // ErrorHandler.DoNothing.
            EditResponseCommand = new DelegateCommand<ReplyToEventNotification>((ReplyToEventNotification n) =>
            {
                ReplyToEvent.RaiseAsync(n).Forget(ErrorHandler.DoNothing);
                callback.Invoke();
            });
        }

        public EventNotificationData EventData
        {
            get => eventData;
            set => SetProperty(ref eventData, value);
        }

        public AppointmentInviteeStateType ParticipationStatus
        {
            get => participationStatus;
            set => SetProperty(ref participationStatus, value);
        }

        public bool HasResponded
        {
            get => hasResponded;
            set => SetProperty(ref hasResponded, value);
        }

        /// <summary>
        /// Reads EventData and ParticipationStatus at call time, so a later status change appears
        /// in the next notification built. The event list holds exactly this one event.
        /// </summary>
        private ReplyToEventNotification GetReplyToEventNotification(InviteeResponsePreference preference)
        {
            return new ReplyToEventNotification()
            {
                Events = new List<EventNotificationData>() { EventData },
                RecurrencePreference = RecurrencePreference.Occurrence,
                Response = ParticipationStatus,
                ResponseType = preference,
            };
        }

        /// <summary>
        /// A new object is built on every read, so each access returns a different instance.
        /// </summary>
        public ReplyToEventNotification EditResponseNotification => GetReplyToEventNotification(InviteeResponsePreference.EditResponse);

        public ReplyToEventNotification SendResponseNotification => GetReplyToEventNotification(InviteeResponsePreference.SendResponse);

        public ReplyToEventNotification NoResponseNotification => GetReplyToEventNotification(InviteeResponsePreference.NoResponse);

        public ICommand EditResponseCommand { get; }
    }
}
