using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;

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
            var occurrence = (DataContext as OrganizerScheduleViewModel)?.SelectedItems.FirstOrDefault();
            if (occurrence is not null && sender is MenuItem { Tag: AppointmentInviteeStateType response })
            {
                var eventData = new EventNotificationData { Account = occurrence.Id.Account, EventId = occurrence.Id.Id, RecurrenceId = occurrence.Id.RecurrenceId };
                var notification = eventData.GetReplyToEventNotification(RecurrencePreference.Occurrence, response, InviteeResponsePreference.SendResponse);
                var replyToEvents = CommonServiceLocator.ServiceLocator.Current.GetInstance<IGlobalCommands>().ReplyToEvents;
                if (replyToEvents.CanExecute(notification))
                {
                    replyToEvents.Execute(notification);
                }
            }
        }
    }
}
