/*
 * Holds the true/false facts about the current appointment selection as bindable properties, so
 * views can bind to them and react when they change. Every property follows the same pattern: a
 * private backing field, a getter, and a setter that goes through Prism's SetProperty. SetProperty
 * stores the new value and raises PropertyChanged only when the value actually differs.
 */
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    /// <summary>
    /// BindableBase supplies SetProperty and the PropertyChanged event that bindings listen to.
    /// </summary>
    public class AppointmentSelectionInfo : BindableBase
    {
        /// <summary>
        /// Every flag starts as false until a setter assigns it.
        /// </summary>
        private bool isMeeting;
        private bool isEvent;
        private bool isOrganizer;
        private bool isAttendee;
        private bool isCancelled;
        private bool isRecurrence;
        private bool isSingleOccurrence;
        private bool isRootlessEvent;
        private bool isMultiSelection;
        private bool isReadOnly;
        /// <summary>
        /// Stores the combined condition as one flag set from outside, and its value is never
        /// derived from the other flags here.
        /// </summary>
        private bool isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent;

        public bool IsMeeting
        {
            get => isMeeting;
            // Setting the same value again raises no notification, so repeated assignments cost
            // nothing for bound views.
            set => SetProperty(ref isMeeting, value);
        }

        public bool IsEvent
        {
            get => isEvent;
            set => SetProperty(ref isEvent, value);
        }

        public bool IsOrganizer
        {
            get => isOrganizer;
            set => SetProperty(ref isOrganizer, value);
        }

        public bool IsAttendee
        {
            get => isAttendee;
            set => SetProperty(ref isAttendee, value);
        }

        public bool IsCancelled
        {
            get => isCancelled;
            set => SetProperty(ref isCancelled, value);
        }

        public bool IsRecurrence
        {
            get => isRecurrence;
            set => SetProperty(ref isRecurrence, value);
        }

        public bool IsSingleOccurrence
        {
            get => isSingleOccurrence;
            set => SetProperty(ref isSingleOccurrence, value);
        }

        public bool IsRootlessEvent
        {
            get => isRootlessEvent;
            set => SetProperty(ref isRootlessEvent, value);
        }

        public bool IsMultiSelection
        {
            get => isMultiSelection;
            set => SetProperty(ref isMultiSelection, value);
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set => SetProperty(ref isReadOnly, value);
        }

        public bool IsAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent
        {
            get => isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent;
            set => SetProperty(ref isAttendeeOfNonSharedEventOrNotOrganizerOfSharedEvent, value);
        }
    }
}
