/*
 * Exposes a read-only sequence of calendar appointments for consumers to enumerate.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf
{
    public interface IAppointmentsDataSource
    {
        IEnumerable<CalendarAppointment> Appointments { get; }
    }
}
