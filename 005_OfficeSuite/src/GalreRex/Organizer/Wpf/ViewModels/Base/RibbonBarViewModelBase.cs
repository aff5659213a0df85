/*
 * Base for ribbon view models: derived classes supply the new event and meeting notifications,
 * while the online meeting notification is built here.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels.Base
{
    public abstract class RibbonBarViewModelBase : BindableBase
    {
        public abstract CreateEventNotification NewEventNotification { get; }

        public abstract CreateEventNotification NewMeetingNotification { get; }

        /// <summary>
        /// Returns a new instance with attendees and online meeting flags set on every read.
        /// </summary>
        public CreateEventNotification NewTeamsMeetingNotification => new CreateEventNotification
        {
            HasAttendees = true,
            IsOnlineMeeting = true
        };
    }
}
