/*
 * Settings categories; None is 0, so an unset value selects no category.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public enum ApplicationSettingsCategory
{
    None,
    General,
    Mail,
    Calendar
}
