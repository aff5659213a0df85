/*
 * Categories of application settings; None is the zero default.
 */
namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;

public enum SettingsCategory
{
	None,
	General,
	Mail,
	Calendar
}
