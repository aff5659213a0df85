using System.Collections.Generic;

using Windows.ApplicationModel.Background;

namespace QuareFen.Windows.BackgroundTasks;

/// <summary>
/// Describes one background task to register; a definition lacking a name, entry point or trigger
/// is skipped at registration.
/// </summary>
public class BackgroundTaskDefinition
{
    /// <summary>
    /// Task name
    /// </summary>
    public string? TaskName { get; init; }

    /// <summary>
    /// Task Full Class Name
    /// </summary>
    public string? TaskEntryPoint { get; init; }

    /// <summary>
    /// Task Trigger
    /// </summary>
    public IBackgroundTrigger? Trigger { get; init; }

    /// <summary>
    /// Check for network
    /// </summary>
    public bool IsNetworkRequested { get; init; } = false;

    /// <summary>
    /// Task conditions
    /// </summary>
    public IEnumerable<IBackgroundCondition>? Conditions { get; init; }
}
