using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    /// <summary>
    /// Interaction logic for ScheduleViewContextMenu.xaml
    /// </summary>
    public partial class ScheduleViewContextMenu : ContextMenu
    {
        public ScheduleViewContextMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plain settings for the menu's users; none raise change notifications.
        /// </summary>
        public bool HideCreateEventMenu { get; set; }

        public bool SelectAppointmentOnOpen { get; set; }

        public bool CloseParentPopup { get; set; }

        /// <summary>
        /// A reply (the item's Tag) to the schedule's selected meeting goes out through the global ReplyToEvents command,
        /// which the calendar shell answers.
        /// </summary>
        private void Reply_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem { Tag: AppointmentInviteeStateType response })
            {
                Send(commands => commands.ReplyToEvents,
                    eventData => eventData.GetReplyToEventNotification(RecurrencePreference.Occurrence, response, InviteeResponsePreference.SendResponse));
            }
        }

        /// <summary>
        /// The selected event goes to the calendar shell's forward through the global ForwardEvents command.
        /// </summary>
        private void Forward_Click(object sender, RoutedEventArgs e)
        {
            Send(commands => commands.ForwardEvents, eventData => eventData.GetForwardEventNotification(RecurrencePreference.Choose));
        }

        /// <summary>
        /// The selected event goes to the calendar shell's propose-new-time through the global ProposeNewTimeForEvents command.
        /// </summary>
        private void ProposeNewTime_Click(object sender, RoutedEventArgs e)
        {
            Send(commands => commands.ProposeNewTimeForEvents, eventData => eventData.GetProposeEventNotification(RecurrencePreference.Choose));
        }

        /// <summary>
        /// Sends the notification made for the schedule's first selected event through the chosen global command.
        /// </summary>
        private void Send(Func<IGlobalCommands, CompositeCommand> command, Func<EventNotificationData, object> notificationOf)
        {
            var occurrence = (DataContext as OrganizerScheduleViewModel)?.SelectedItems.FirstOrDefault();
            if (occurrence is not null)
            {
                var eventData = new EventNotificationData { Account = occurrence.Id.Account, EventId = occurrence.Id.Id, RecurrenceId = occurrence.Id.RecurrenceId };
                var notification = notificationOf(eventData);
                var globalCommand = command(CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalCommands>());
                if (globalCommand.CanExecute(notification))
                {
                    globalCommand.Execute(notification);
                }
            }
        }
    }
}
