/*
 * Declares the services behind appointment changes: creating, editing, quick editing and removing
 * events, and building selection info from occurrences. The creator and the editor both extend one
 * state-saver contract, so either can save an event together with its e-mail sending options.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventStateSaver
    {
        void SaveState(Account account, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions);
    }

    public interface IAppointmentDataCreatorService : ICalendarEventStateSaver
    {
        bool Create(Account account, CalendarEvent calendarEvent);
        /// <summary>
        /// Takes the active account and a numeric folder id along with the occurrence, and returns
        /// an Occurrence.
        /// </summary>
        Occurrence CreateQuickEdit(Occurrence occurrence, Account activeAccount, ulong activeFolder);
    }

    public interface IAppointmentSelectionInfoFactory
    {
        AppointmentSelectionInfo CreateSelectionInfo(IReadOnlyList<IOccurrence> occurrences);
    }

    public interface IAppointmentDataEditorService : ICalendarEventStateSaver
    {
        /// <summary>
        /// Two Edit overloads: this one edits a single CalendarEvent and takes a quick-edit flag,
        /// the next edits a whole EventDataset.
        /// </summary>
        void Edit(Account account, CalendarEvent calendarEvent, SendEmailOptions sendEmailOptions, bool isQuickEdit);
        void Edit(Account account, EventDataset dataset, SendEmailOptions sendEmailOptions);
        bool QuickEdit(Occurrence occurrence);
    }

    public interface IAppointmentDataRemoverService
    {
        /// <summary>
        /// Removal works on a dataset with delete options, not on a single event.
        /// </summary>
        void Remove(Account account, EventDataset dataset, DeleteAppointmentOptions options);
    }
}
