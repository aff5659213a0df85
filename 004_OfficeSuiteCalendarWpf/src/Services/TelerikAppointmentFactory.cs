/*
 * Turns one stored event dataset into schedule view appointments for a given account and folder.
 * Each appointment is built by a new TelerikAppointmentOccurrenceFactory bound to that account and
 * folder.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Data;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class TelerikAppointmentFactory : IAppointmentFactory
    {
        private ICalendarApplication application;

        public TelerikAppointmentFactory(ICalendarApplication application)
        {
            this.application = application;
        }

        /// <summary>
        /// Builds one series appointment from the whole dataset rather than from a single event.
        /// </summary>
        private CalendarAppointment CreateRecurringAppointment(Account account, Folder folder, EventDataset dataset)
        {
            TelerikAppointmentOccurrenceFactory factory = new TelerikAppointmentOccurrenceFactory(this.application, account, folder);
            return factory.CreateRecurrence(dataset);
        }

        private CalendarAppointment CreateOccurrenceAppointment(Account account, Folder folder,
            CalendarEvent calendarEvent)
        {
            TelerikAppointmentOccurrenceFactory factory = new TelerikAppointmentOccurrenceFactory(this.application, account, folder);
            return factory.CreateRootlessOccurrence(calendarEvent);
        }

        public IEnumerable<CalendarAppointment> CreateAppointments(Account account, Folder folder, EventDataset dataset)
        {
            List<CalendarAppointment> list = new List<CalendarAppointment>();

            // An event with RecurrenceId 0 marks the dataset as a recurring series, which becomes
            // a single appointment. For example, three events with one of them at RecurrenceId 0
            // yield a list of one. Otherwise each event becomes its own rootless appointment, and
            // an empty dataset yields an empty list.
            if (dataset.Any(e => e.RecurrenceId == 0))
            {
                CalendarAppointment item = CreateRecurringAppointment(account, folder, dataset);
                list.Add(item);
            }
            else
            {
                list = dataset.Select(e => CreateOccurrenceAppointment(account, folder, e)).ToList();
            }

            return list;
        }
    }
}
