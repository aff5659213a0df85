namespace OfficeSuite.Settings;

/// <summary>
/// This is just a helper type to be registered in dependency injection so that the settings
/// repositories it depends on are initialized early when needed.
/// <para>
/// This type will be registered as a <b>singleton</b>.
/// </para>
/// </summary>
public class LocalStorageSettingsEarlyInitialization
{
    /// <summary>
    /// The parameters exist only so that resolving this type creates both repositories first; they
    /// are not kept.
    /// </summary>
    public LocalStorageSettingsEarlyInitialization(
        ISharedSettingsRepository settingsRepository,
        IApplicationSettingsRepository applicationSettingsRepository)
    {
        // Nothing to do
    }
}
