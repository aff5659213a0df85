/*
 * Contract for building schedule appointments for three cases: an event without a series root, an
 * overridden occurrence linked to its root, and a recurrence built from a whole dataset.
 */
using OfficeSuite.Calendar.Core.ChangeSet;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Entities.Core;
using OfficeSuite.Calendar.Storage.Extensions;
using OfficeSuite.Calendar.Storage.Factories.Interfaces;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.ScheduleView.Adapters;
using System.Globalization;

namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    public interface IAppointmentOccurrenceFactory
    {
        CalendarAppointment CreateRootlessOccurrence(CalendarEvent calendarEvent);
        /// <summary>
        /// Unlike the other two methods, this one takes the root as a Telerik adapter rather than
        /// as a CalendarEvent.
        /// </summary>
        CalendarAppointment CreateOverriddenOccurrence(CalendarEvent calendarEvent, EventToTelerikAdapter root);
        CalendarAppointment CreateRecurrence(EventDataset dataset);
    }
}
