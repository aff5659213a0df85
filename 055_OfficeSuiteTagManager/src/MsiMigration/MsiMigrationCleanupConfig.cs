namespace OfficeSuite.TagManager.MsiMigration;

/// <summary>
/// Represents the configuration for the cleanup after migrating from MSI to MS Store of the app.
/// </summary>
public class MsiMigrationCleanupConfig
{
    /// <summary>
    /// Instantiate a new MsiMigrationCleanupConfig.
    /// </summary>
    /// <param name="dialogFrequencyInMinutes">The minimum interval between showing the migration dialog again.</param>
    /// <param name="dialogMaxViews">The maximum number of times the migration dialog should be displayed.</param>
    /// <param name="welcomeStepMaxViews">The maximum number of times the welcome step should be shown to the user.</param>
    /// <param name="welcomeVideoUrl">URL of the welcome video showing first step to take.</param>
    public MsiMigrationCleanupConfig(int dialogFrequencyInMinutes, int dialogMaxViews, int welcomeStepMaxViews,
        string welcomeVideoUrl)
    {
        // No value is range-checked here; a frequency of zero puts no interval between showings.
        DialogFrequencyInMinutes = dialogFrequencyInMinutes;
        DialogMaxViews = dialogMaxViews;
        WelcomeStepMaxViews = welcomeStepMaxViews;
        WelcomeVideoUrl = welcomeVideoUrl;
    }

    /// <summary>
    /// The minimum interval between showing the migration dialog again.
    /// </summary>
    public int DialogFrequencyInMinutes { get; }
    /// <summary>
    /// The maximum number of times the migration dialog should be displayed.
    /// </summary>
    public int DialogMaxViews { get; }
    /// <summary>
    /// The maximum number of times the welcome step should be shown to the user.
    /// </summary>
    public int WelcomeStepMaxViews { get; }

    /// <summary>
    /// The URL of the welcome video showing the first step to take.
    /// </summary>
    public string WelcomeVideoUrl { get; }

    /// <summary>
    /// Defaults for when the configuration does not provide these values: no wait between dialogs,
    /// up to 1000 dialogs and 2 welcome steps.
    /// </summary>
    public static MsiMigrationCleanupConfig DefaultDraraTor { get; } = new(
        0,
        1000,
        2,
        "https://cfg.vendor.example/_data/videos/202506/Migration_Office_1080x1080_for_mediaelement.mp4");

    public static MsiMigrationCleanupConfig DefaultGalleTra { get; } = new(
        0,
        1000,
        2,
        "https://cfg.vendor.example/_data/videos/202506/Migration_PDF_1080x1080_for_mediaelement.mp4");
}
