namespace OfficeSuite.Calendar.Wpf.Services
{
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Core;

    /// <summary>
    /// Defines the members for a factory that creates appointment propose new time view models.
    /// </summary>
    internal interface IAppointmentProposeNewTimeViewModelFactory
    {
        /// <summary>
        /// Creates the appointment propose new time view model.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="calendarEvent">The calendar event.</param>
        /// <returns>The appoitnment propose new time view model.</returns>
        AppointmentProposeNewTimeViewModel Create(Account account, CalendarEvent calendarEvent);
    }
}
