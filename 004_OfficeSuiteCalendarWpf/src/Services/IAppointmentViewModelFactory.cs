namespace OfficeSuite.Calendar.Wpf.Services
{
    using System.Collections.Generic;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Calendar.Storage.Enums;
    using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

    /// <summary>
    /// Defines the appointment view model factory.
    /// </summary>
    internal interface IAppointmentViewModelFactory
    {
        /// <summary>
        /// Creates the appointment view model.
        /// </summary>
        /// <param name="calendarEventStateSaver">The calendar event state saver.</param>
        /// <param name="account">The account.</param>
        /// <param name="dataset">The dataset.</param>
        /// <param name="calendarEvent">The calendar event.</param>
        /// <param name="accountEmailAddress">The account email address.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="groupRecipients">The group recipients.</param>
        /// <param name="isCreator">If the event is new, opened in the creator window.</param>
        /// <returns>The appointment view model.</returns>
        AppointmentViewModel Create(ICalendarEventStateSaver calendarEventStateSaver, Account account, EventDataset dataset, CalendarEvent calendarEvent, string accountEmailAddress, ulong folderId, IEnumerable<AccountRecipient> groupRecipients, bool isCreator = false);
    }
}
