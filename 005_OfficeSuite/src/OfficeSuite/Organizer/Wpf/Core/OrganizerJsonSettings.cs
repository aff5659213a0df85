/*
 * Implements IOrganizerJsonSettings and exposes the calendar grid view column definitions through
 * a read-only property.
 */
namespace OfficeSuite.Organizer.Wpf.Core
{
    using QuareFen.Configuration;
    using OfficeSuite.Organizer.Configuration;
#nullable enable

#nullable enable
    internal class OrganizerJsonSettings : IOrganizerJsonSettings
    {
        public IItemCollection<IGridViewColumnDefinition> CalendarGridViewColumns { get; }

        public OrganizerJsonSettings()
        {
        }
    }
}
