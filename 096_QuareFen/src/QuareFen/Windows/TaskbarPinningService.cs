using System.Threading.Tasks;
using Windows.UI.Shell;

namespace QuareFen.Windows;

/// <summary>
/// The taskbar-pinning operations of <see cref="ITaskbarPinningService"/> through the shell's taskbar manager.
/// </summary>
public sealed class TaskbarPinningService : ITaskbarPinningService
{
    private readonly TaskbarManager taskbarManager = TaskbarManager.GetDefault();

    public bool IsSupported => taskbarManager.IsSupported;

    public bool IsPinningAllowed => taskbarManager.IsPinningAllowed;

    public async Task<bool> IsCurrentAppPinnedAsync()
    {
        return await taskbarManager.IsCurrentAppPinnedAsync();
    }

    public async Task RequestPinCurrentAppIfNotPinnedAsync()
    {
        if (!IsSupported || await IsCurrentAppPinnedAsync())
        {
            return;
        }

        await taskbarManager.RequestPinCurrentAppAsync();
    }
}
