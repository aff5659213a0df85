namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using OfficeSuite.Calendar.Storage.Data;
    using OfficeSuite.Calendar.Wpf.Windows.Appointments;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Models;

    /// <summary>
    /// Defines the members for a service that creates the different appointment windows.
    /// </summary>
    public interface IAppointmentWindowFactoryService
    {
        /// <summary>
        /// Creates the editor window.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="componentIdentifier">The component identifier.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="recurrenceId">The recurrence id.</param>
        /// <param name="editPreference">The edit preference.</param>
        /// <param name="parentWindow">The parent window.</param>
        /// <returns>The appointment window.</returns>
        AppointmentWindowBase CreateEditorWindow(Account account, string componentIdentifier, ulong folderId, long recurrenceId, RecurrencePreference editPreference, Window parentWindow);

        /// <summary>
        /// Creates the creator window.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="isMeeting">If the event is a meeting.</param>
        /// <param name="isOnlineMeeting">If the event is an online meeting.</param>
        /// <param name="attendees">The attendees if any.</param>
        /// <param name="isAllDay">If the event is an all day event.</param>
        /// <returns>The appointment window.</returns>
        AppointmentCreatorWindow CreateCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate, bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay);

        /// <summary>
        /// Creates the creator window.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="account">The account.</param>
        /// <param name="folderId">The folder identifier.</param>
        /// <param name="isMeeting">If the event is a meeting.</param>
        /// <param name="isOnlineMeeting">If the event is an online meeting.</param>
        /// <param name="attendees">The attendees if any.</param>
        /// <param name="isAllDay">If the event is an all day event.</param>
        /// <returns>The appointment window.</returns>
        AppointmentCreatorWindow CreateCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate, Account account, ulong? folderId, bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay);

        /// <summary>
        /// Creates the propose window.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="dataset">The dataset.</param>
        /// <param name="recurrenceId">The recurrence id.</param>
        /// <param name="editPreference">The edit preference.</param>
        /// <param name="parentWindow">The parent window.</param>
        /// <returns>The window.</returns>
        ProposeNewTimeWindow CreateProposeWindow(Account account, EventDataset dataset, long recurrenceId, RecurrencePreference editPreference, Window parentWindow);
    }
}
