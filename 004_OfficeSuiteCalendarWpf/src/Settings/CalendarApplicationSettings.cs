/*
 * Keeps two calendar view choices, a schedule view selection index and a view definition type, in
 * memory and moves them to and from the application settings service. The same service is also
 * passed to the base settings class.
 */
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Settings
{
    internal class CalendarApplicationSettings : ApplicationSettings, ICalendarApplicationSettings
    {
        private readonly IApplicationSettingsService applicationSettingsService;

        public CalendarApplicationSettings(IApplicationSettingsService applicationSettingsService)
            : base(applicationSettingsService)
        {
            this.applicationSettingsService = applicationSettingsService;
        }

        public int ScheduleViewSelectionIndex { get; set; }

        public ScheduleViewViewDefinitionType SelectedScheduleViewViewDefinitionType { get; set; }

        /// <summary>
        /// Reads both values from the service; the view definition type is stored as an int and
        /// cast back to the enum by its numeric value.
        /// </summary>
        public override void Load()
        {
            ScheduleViewSelectionIndex = applicationSettingsService.GetValue<int>(ApplicationSettingsDefinitions.ScheduleViewSelectionIndex);
            SelectedScheduleViewViewDefinitionType = (ScheduleViewViewDefinitionType)applicationSettingsService.GetValue<int>(ApplicationSettingsDefinitions.SelectedScheduleViewViewDefinitionType);
        }

        /// <summary>
        /// Writes both values back, turning the enum into its int so that Load can read it again.
        /// </summary>
        public override void Save()
        {
            applicationSettingsService.SetValue(ApplicationSettingsDefinitions.ScheduleViewSelectionIndex, ScheduleViewSelectionIndex);
            applicationSettingsService.SetValue(ApplicationSettingsDefinitions.SelectedScheduleViewViewDefinitionType, (int)SelectedScheduleViewViewDefinitionType);
        }
    }
}
