/*
 * Settings giving the calendar grid view's column definitions.
 */
namespace OfficeSuite.Organizer.Wpf.Core
{
    using QuareFen.Configuration;

    public interface IOrganizerJsonSettings
    {
        IItemCollection<IGridViewColumnDefinition> CalendarGridViewColumns { get; }
    }
}
