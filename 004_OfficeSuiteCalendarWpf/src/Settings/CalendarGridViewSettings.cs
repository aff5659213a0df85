/*
 * Holds the column layout of the calendar grid view. It reads the layout lazily from the settings
 * repository as JSON on first access and writes the whole list back as JSON every time a new
 * layout is assigned. After the first load the cached list is returned, so the repository is not
 * read again.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Serialization;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Serialization;
using OfficeSuite.Settings;
using IGridViewSettings = OfficeSuite.Organizer.Wpf.Core.IGridViewSettings;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Wpf.Settings
{
    internal class CalendarGridViewSettings : IGridViewSettings
    {
        private readonly ILogger logger;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        /// <summary>
        /// Null until the getter first loads it or the setter assigns it.
        /// </summary>
        private IEnumerable<IGridViewColumnDefinition> columnDefinitions;

        public CalendarGridViewSettings(
            ILogger logger,
            IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.logger = logger;
            this.applicationSettingsRepository = applicationSettingsRepository;
        }

        /// <summary>
        /// Failures while serializing or writing are logged and swallowed, so the assigned columns
        /// stay in memory even when they were not persisted.
        /// </summary>
        private void WriteGridSettings()
        {
            try
            {
                applicationSettingsRepository.Write(settings =>
                {
                    // ToList gives the serializer a concrete list that matches the
                    // source-generated context entry for a list of the interface type.
                    settings.CalendarGridViewColumns = ObjectSerializer.SerializeToJson(this.columnDefinitions.ToList(), OrganizerJsonSourceGenerationContext.Default.ListIGridViewColumnDefinition);
                });
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        /// <inheritdoc />
        public IEnumerable<IGridViewColumnDefinition> ColumnDefinitions
        {
            get
            {
                if (columnDefinitions == null)
                {
                    string columnDefinitionsJson = applicationSettingsRepository.Read<IOrganizerWpfSettings>().CalendarGridViewColumns;
                    // A null or empty stored string yields an empty list rather than null.
                    this.columnDefinitions = !string.IsNullOrEmpty(columnDefinitionsJson)
                        ? ObjectSerializer.DeserializeFromJson<List<GridViewColumnDefinition>>(columnDefinitionsJson, OrganizerJsonSourceGenerationContext.Default.ListGridViewColumnDefinition)
                        : new List<GridViewColumnDefinition>();
                }

                return this.columnDefinitions;
            }

            set
            {
                this.columnDefinitions = value;
                WriteGridSettings();
            }
        }
    }
}
