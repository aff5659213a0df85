/*
 * Immutable switch, view cap and frequency for a startup login prompt.
 */
namespace OfficeSuite.TagManager.StartupLogin;

public class StartupLoginConfiguration
{
    /// <summary>
    /// The arguments come as maxViews then frequency, the reverse of the property order below, so
    /// positional callers must match this order.
    /// </summary>
    public StartupLoginConfiguration(bool isEnabled, int maxViews, int frequency)
    {
        this.IsEnabled = isEnabled;
        this.MaxViews = maxViews;
        this.Frequency = frequency;
    }

    public bool IsEnabled { get; }

    public int Frequency { get; }

    public int MaxViews { get; }

    /// <summary>
    /// Default is enabled, with MaxViews and Frequency both 0.
    /// </summary>
    public static StartupLoginConfiguration Default { get; } = new(
        true,
        0,
        0);
}
