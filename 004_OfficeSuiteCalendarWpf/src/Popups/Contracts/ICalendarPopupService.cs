/*
 * Commands that show the event, mini calendar and group header popups, and that try to close the
 * event popup. Any of them may be null.
 */
using System.Windows.Input;
using QuareFen.Wpf.Controls.Popups;

namespace OfficeSuite.Calendar.Wpf.Popups.Contracts;

public interface ICalendarPopupService
{
    ICommand? ShowEventPopupCommand { get; }
    ICommand? TryCloseEventPopupCommand { get; }
    ICommand? ShowMiniCalendarPopupCommand { get; }
    ICommand? ShowGroupHeaderPopupCommand { get; }
}
