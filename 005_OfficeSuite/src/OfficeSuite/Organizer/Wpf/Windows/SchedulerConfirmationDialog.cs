/*
 * Shows the calendar's confirmation dialogs modally over ParentWindow and returns the user's
 * choice. Each Show method builds a new dialog, blocks on ShowDialog and then casts GetResult to
 * its result type. Three use a message box with fixed localized title and text and differ in
 * buttons, message and icon; one uses the cancel-meeting dialog window.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Controls.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public class SchedulerConfirmationDialog
    {
        private readonly DeleteConfirmationDialogType dialogType;

        /// <summary>
        /// Used as the owner of every dialog shown; when null, the dialogs have no owner.
        /// </summary>
        public System.Windows.Window ParentWindow { get; set; }

        public SchedulerConfirmationDialog(DeleteConfirmationDialogType dialogType)
        {
            this.dialogType = dialogType;
        }

        public void Close()
        {
        }

        /// <summary>
        /// The result is whatever the cancel-meeting window reports, cast to
        /// CancelMeetingDialogResult.
        /// </summary>
        public CancelMeetingDialogResult ShowCancelMeetingModal()
        {
            var dialog = new CancelMeetingDialogWindow()
            {
                Owner = this.ParentWindow
            };

            dialog.ShowDialog();

            return (CancelMeetingDialogResult)dialog.GetResult();
        }

        /// <summary>
        /// Yes, No and Cancel give the caller three outcomes.
        /// </summary>
        public MessageBoxResult ShowInviteeDeclineModal()
        {
            var dialog = new MessageBoxDialog2()
            {
                MessageBoxButton = MessageBoxButton.YesNoCancel,
                Title = OfficeStrings.OSM_Calendar_DeclineMeetingConfirmTitle,
                Text = OfficeStrings.OSM_Calendar_DeclineMeetingConfirmMessage,
                MessageBoxImage = MessageBoxImage.Question,
                Owner = this.ParentWindow,
            };

            dialog.ShowDialog();

            return (MessageBoxResult)dialog.GetResult();
        }

        /// <summary>
        /// Plain delete confirmation with only Yes and No.
        /// </summary>
        public MessageBoxResult ShowConfirmDeleteModal()
        {
            var dialog = new MessageBoxDialog2()
            {
                MessageBoxButton = MessageBoxButton.YesNo,
                Title = OfficeStrings.OSM_Calendar_ConfirmDeleteTitle,
                Text = OfficeStrings.OSM_Calendar_ConfirmDeleteMessage,
                MessageBoxImage = MessageBoxImage.Question,
                Owner = this.ParentWindow,
            };

            dialog.ShowDialog();

            return (MessageBoxResult)dialog.GetResult();
        }

        /// <summary>
        /// Uses the same title as the plain delete, but a different message and a warning icon.
        /// </summary>
        public MessageBoxResult ShowConfirmDeleteRecurringEventWithOverriddenMeetingsModal()
        {
            var dialog = new MessageBoxDialog2()
            {
                MessageBoxButton = MessageBoxButton.YesNo,
                Title = OfficeStrings.OSM_Calendar_ConfirmDeleteTitle,
                Text = OfficeStrings.OSM_Calendar_ConfirmDeleteRecurringEventWithOverriddenMeetingsMessage,
                MessageBoxImage = MessageBoxImage.Warning,
                Owner = this.ParentWindow,
            };

            dialog.ShowDialog();

            return (MessageBoxResult)dialog.GetResult();
        }

        public object DataContext { get; set; }
        public System.Windows.Style Style { get; set; } = default;
        public object Content { get; set; } = default;
    }
}
