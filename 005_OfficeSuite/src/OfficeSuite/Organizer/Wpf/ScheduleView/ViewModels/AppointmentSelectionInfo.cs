/*
 * Holds a snapshot of boolean flags describing the current appointment selection, for example for
 * binding in a schedule view. Each property stores its value in a private field and raises a
 * change notification through Prism's BindableBase, so bound controls update when a caller writes
 * new flags.
 */
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels
{
    /// <summary>
    /// The flags are independent: no setter reads or clears another, so combinations such as
    /// IsMeeting and IsEvent both true are possible, and whoever fills this object must keep them
    /// consistent.
    /// </summary>
    public class AppointmentSelectionInfo : BindableBase
    {
        private bool isMeeting;
        public bool IsMeeting
        {
            get { return isMeeting; }
            // SetProperty raises PropertyChanged only when the value actually changes, so writing
            // the same flag again triggers no refresh.
            set { SetProperty(ref isMeeting, value); }
        }

        private bool isEvent;
        public bool IsEvent
        {
            get { return isEvent; }
            set { SetProperty(ref isEvent, value); }
        }

        private bool isOrganizer;
        public bool IsOrganizer
        {
            get { return isOrganizer; }
            set { SetProperty(ref isOrganizer, value); }
        }

        private bool isAttendee;
        public bool IsAttendee
        {
            get { return isAttendee; }
            set { SetProperty(ref isAttendee, value); }
        }

        private bool isCancelled;
        public bool IsCancelled
        {
            get { return isCancelled; }
            set { SetProperty(ref isCancelled, value); }
        }


        private bool isRecurrence;
        public bool IsRecurrence
        {
            get { return isRecurrence; }
            set { SetProperty(ref isRecurrence, value); }
        }

        private bool isSingleOccurrence;
        public bool IsSingleOccurrence
        {
            get { return isSingleOccurrence; }
            set { SetProperty(ref isSingleOccurrence, value); }
        }

        private bool isRootlessEvent;
        public bool IsRootlessEvent
        {
            get { return isRootlessEvent; }
            set { SetProperty(ref isRootlessEvent, value); }
        }

        private bool isMultiSelection;
        /// <summary>
        /// Reassigning this flag on each selection change notifies bindings only when it flips, for
        /// example from false to true.
        /// </summary>
        public bool IsMultiSelection
        {
            get { return isMultiSelection; }
            set { SetProperty(ref isMultiSelection, value); }
        }

        private bool isReadOnly;
        public bool IsDeletable
        {
            get { return isReadOnly; }
            set { SetProperty(ref isReadOnly, value); }
        }
    }
}
