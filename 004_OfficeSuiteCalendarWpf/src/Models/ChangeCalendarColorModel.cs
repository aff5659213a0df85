/*
 * Pairs a calendar folder view model with the color string to apply.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

using OfficeSuite.Calendar.Wpf.Controls.TreeView;

internal class ChangeCalendarColorModel
{
    public CalendarFolderViewModel CalendarFolderViewModel { get; set; }

    public string CalendarFolderColor { get; set; }
}
