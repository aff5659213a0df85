/*
 * Contract for showing the calendar picker dialog and setting the window that owns it.
 */
using OfficeSuite.Calendar.Wpf.Models;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.WindowServices
{
    public interface ICalendarPickerWindowService
    {
        void SetOwner(Window owner);
        CalendarIdentifier ShowDialog(CalendarIdentifier selectedCalendar);
    }
}
