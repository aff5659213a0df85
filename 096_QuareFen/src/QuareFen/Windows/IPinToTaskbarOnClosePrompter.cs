using System.Threading.Tasks;
using QuareFen.Constants;

namespace QuareFen.Windows;

/// <summary>
/// Handles the background-intro prompt shown when the app is closed,
/// offering to pin Files to the taskbar (when not already pinned).
/// </summary>
public interface IPinToTaskbarOnClosePrompter
{
    /// <summary>
    /// Shows the prompt if pinning is supported, allowed, and the app is not already pinned.
    /// </summary>
    Task TryPromptOnCloseAsync(ApplicationID applicationId);
}
