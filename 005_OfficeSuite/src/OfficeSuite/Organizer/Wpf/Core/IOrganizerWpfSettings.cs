/*
 * Settings storage for the calendar grid column layout and for per-user translation counts. The
 * attribute's string argument matches the interface's name.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Organizer.Wpf.Core;

[GenerateSettingsRepositoryExtensionMethods("IOrganizerWpfSettings")]
public interface IOrganizerWpfSettings : ISettings
{
    string CalendarGridViewColumns { get; set; }

    int TranslatedSymbolsPerUser { get; set; }

    bool MaxTranslatedSymbolsPerUserReachedAnalyticsSent { get; set; }
}
