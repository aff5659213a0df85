/*
 * Dialogs for calendar events: choosing from a recurring event, confirming a decline response and
 * confirming deletes. Every method takes the owner window.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Dialogs;

public interface ICalendarAppointmentDialogService
{
    CalendarEvent GetAppointmentOfChoice(EventDataset dataset, long recurrenceId, RecurrencePreference preference, RecurrenceChoiceDialogMode dialogMode, Window owner, bool childrenShareRootRemoteId);

    /// <summary>
    /// Returns a bool and also sets sendEmail; C# requires every implementation to assign that out
    /// value before returning.
    /// </summary>
    bool ShowConfirmSendDeclineResponseDialog(Window owner, CalendarEvent calendarEvent, bool isOrganizer, out bool sendEmail);

    bool ShowDeleteEventDialog(Window owner);

    bool ShowDeleteRecurringEventWithOverriddenMeetingsDialog(Window owner);
}
