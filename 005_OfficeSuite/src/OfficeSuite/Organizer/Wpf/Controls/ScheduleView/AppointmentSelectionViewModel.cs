/*
 * Holds flags that describe the current appointment selection for binding; each setter goes
 * through Prism's SetProperty, which stores the value and raises PropertyChanged only when it
 * differs.
 */
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    public class AppointmentSelectionViewModel : BindableBase
    {
        private bool isMeeting;
        public bool IsMeeting
        {
            get => isMeeting;
            // The same pattern holds for every flag below: assigning an equal value raises no
            // notification.
            set => SetProperty(ref isMeeting, value);
        }

        private bool isEvent;
        public bool IsEvent
        {
            get => isEvent;
            set => SetProperty(ref isEvent, value);
        }

        private bool isOrganizer;
        public bool IsOrganizer
        {
            get => isOrganizer;
            set => SetProperty(ref isOrganizer, value);
        }

        private bool isAttendee;
        public bool IsAttendee
        {
            get => isAttendee;
            set => SetProperty(ref isAttendee, value);
        }

        private bool isRecurrence;
        public bool IsRecurrence
        {
            get => isRecurrence;
            set => SetProperty(ref isRecurrence, value);
        }

        private bool isSingleOccurrence;
        public bool IsSingleOccurrence
        {
            get => isSingleOccurrence;
            set => SetProperty(ref isSingleOccurrence, value);
        }

        /// <summary>
        /// Stored independently; nothing here clears the single-selection flags when this is set.
        /// </summary>
        private bool isMultiSelection;
        public bool IsMultiSelection
        {
            get => isMultiSelection;
            set => SetProperty(ref isMultiSelection, value);
        }

        private bool isRootlessEvent;
        public bool IsRootlessEvent
        {
            get => isRootlessEvent;
            set => SetProperty(ref isRootlessEvent, value);
        }

        private bool isReadOnly;
        public bool IsReadOnly
        {
            get => isReadOnly;
            set => SetProperty(ref isReadOnly, value);
        }

        /// <summary>
        /// Only stored, never computed from IsAttendee, IsOrganizer or the other flags, so its
        /// consistency with them rests on whoever sets it.
        /// </summary>
        private bool isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent;
        public bool IsAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent
        {
            get => isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent;
            set => SetProperty(ref isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent, value);
        }
    }
}
