namespace OfficeSuite;

/// <summary>
/// Stores information required during dependencies registration.
/// </summary>
public class RegistrationInfo
{
    /// <summary>
    /// Init-only; a path left unset stays null and is passed on unchanged.
    /// </summary>
    public string SharedSettingsFilePath { get; init; }

    public string ImageStoreFilePath { get; init; }

    public string DialogSettingsFilePath { get; init; }
}
