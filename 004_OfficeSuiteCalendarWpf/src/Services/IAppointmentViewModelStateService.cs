namespace OfficeSuite.Calendar.Wpf.Services
{
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
    using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
    using OfficeSuite.Organizer.Common.Data;

    /// <summary>
    /// Defines the members for a service that sets the state of appointment obejcts.
    /// </summary>
    public interface IAppointmentViewModelStateService
    {
        /// <summary>
        /// Saves the state.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="sendEmailOptions">The options.</param>
        void SaveState(Account account, SendEmailOptions sendEmailOptions);

        /// <summary>
        /// Applies the state.
        /// </summary>
        /// <param name="generalViewModel">The general view model.</param>
        /// <param name="hasRecurrenceChanges">If there are changes to the recurrence.</param>
        /// <param name="recurrenceViewModel">The recurrence view model.</param>
        /// <param name="invitees">The invitees.</param>
        /// <param name="reminders">The reminders.</param>
        /// <param name="isRescheduling">If the appointment is being rescheduled.</param>
        void ApplyState(AppointmentGeneralViewModel generalViewModel, bool hasRecurrenceChanges, AppointmentRecurrenceViewModel recurrenceViewModel, IReadOnlyList<AppointmentInviteeViewModel> invitees, IReadOnlyList<AppointmentReminderViewModel> reminders, bool isRescheduling);
    }
}
