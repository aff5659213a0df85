namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The event's data that the scheduling assistant and the new-time proposal start from: who organizes it, the
    /// occurrence, its invitees and its time and recurrence view models.
    /// </summary>
    public class AppointmentDataViewModel
    {
        public AppointmentDataViewModel(bool isOrganizer, AppointmentOrganizerViewModel organizer, long recurrenceId,
            IEnumerable<AppointmentInviteeViewModel> attendees, AppointmentTimeViewModel timeViewModel,
            AppointmentRecurrenceViewModel recurrenceViewModel, bool canEditAttendees)
        {
            this.IsOrganizer = isOrganizer;
            this.Organizer = organizer;
            this.RecurrenceId = recurrenceId;
            this.Attendees = attendees.ToList();
            this.TimeViewModel = timeViewModel;
            this.RecurrenceViewModel = recurrenceViewModel;
            this.CanEditAttendees = canEditAttendees;
        }

        public bool IsOrganizer { get; }

        public AppointmentOrganizerViewModel Organizer { get; }

        public long RecurrenceId { get; }

        public IReadOnlyList<AppointmentInviteeViewModel> Attendees { get; }

        public AppointmentTimeViewModel TimeViewModel { get; }

        public AppointmentRecurrenceViewModel RecurrenceViewModel { get; }

        public bool CanEditAttendees { get; }
    }
}
