/*
 * Contract for turning an account's event dataset in a given folder into a sequence of schedule
 * appointments.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;
using System.Collections.Generic;

using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    public interface IAppointmentFactory
    {
        IEnumerable<CalendarAppointment> CreateAppointments(Organizer.Common.Data.Account account, Folder folder, EventDataset dataset);
    }
}
