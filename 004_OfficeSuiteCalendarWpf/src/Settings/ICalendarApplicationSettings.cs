namespace OfficeSuite.Calendar.Wpf.Settings
{
    using OfficeSuite.Calendar.Wpf.Enums;
    using OfficeSuite.Organizer.Common.Interfaces;

    /// <summary>
    /// Defines the members for application settings.
    /// </summary>
    public interface ICalendarApplicationSettings : ILoadable, ISaveable
    {
        /// <summary>
        /// Gets or sets the selected schedule view view definition type.
        /// </summary>
        /// <value>The selected schedule view view definition type.</value>
        ScheduleViewViewDefinitionType SelectedScheduleViewViewDefinitionType { get; set; }

        /// <summary>
        /// Gets or sets the schedule view selection index.
        /// </summary>
        /// <value>The schedule view selection index.</value>
        int ScheduleViewSelectionIndex { get; set; }
    }
}
