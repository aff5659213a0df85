namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Represents the view mode for mail list items.
/// </summary>
public enum ViewMode
{
    /// <summary>
    /// Standard message view - displays individual messages.
    /// </summary>
    Messages,

    /// <summary>
    /// Thread view - displays mail messages grouped by conversation threads.
    /// </summary>
    Threads
}
