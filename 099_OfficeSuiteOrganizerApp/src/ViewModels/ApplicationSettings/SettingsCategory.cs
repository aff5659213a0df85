namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;

/// <summary>
/// Application setting category enumeration.
/// </summary>
public enum SettingsCategory
{
    /// <summary>
    /// No category has been selected.
    /// </summary>
    None = 0,

    /// <summary>
    /// General settings.
    /// </summary>
    General = 1,

    /// <summary>
    /// Mail settings.
    /// </summary>
    Mail = 2,

    /// <summary>
    /// Calendar settings.
    /// </summary>
    Calendar = 3,
}
