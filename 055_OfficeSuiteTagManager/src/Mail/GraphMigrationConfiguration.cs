namespace OfficeSuite.TagManager.Mail;

/// <summary>
/// Represents the configuration for the graph migration feature.
/// </summary>
public class GraphMigrationConfiguration
{
    /// <summary>
    /// Instantiate a new GraphMigrationConfiguration.
    /// </summary>
    public GraphMigrationConfiguration(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Gets a value indicating whether the graph migration is enabled.
    /// </summary>
    public bool IsEnabled { get; }

    /// <summary>
    /// Graph migration stays disabled unless the configuration enables it.
    /// </summary>
    public static GraphMigrationConfiguration Default { get; } = new(false);
}
