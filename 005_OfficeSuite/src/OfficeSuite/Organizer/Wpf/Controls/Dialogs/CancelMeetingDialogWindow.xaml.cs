/*
 * Implements a two-button message box that asks whether to cancel a meeting. Its result is a
 * CancelMeetingDialogResult: Send cancellation or Cancel.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class CancelMeetingDialogWindow : MessageBoxDialog2Base
    {
        public CancelMeetingDialogWindow()
        {
            InitializeComponent();
            // Result is preset to Cancel before any button is clicked.
            Result = CancelMeetingDialogResult.Cancel;
            // This prompt is a fixed English string, while the Cancel button label comes from
            // SharedStrings.
            Text = "Send a cancellation to the attendees and delete the meeting?";
        }

        /// <summary>
        /// The dialog's choices, Send cancellation first (the default); the one clicked is its result, which SchedulerConfirmationDialog casts.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>("Send cancellation", CancelMeetingDialogResult.SendCancellation);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, CancelMeetingDialogResult.Cancel);
        }
    }
}
