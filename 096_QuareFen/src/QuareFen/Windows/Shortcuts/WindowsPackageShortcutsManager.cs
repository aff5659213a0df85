/*
 * Runs the shortcut work for the current package under a cross-process mutex named
 * "WindowsPackageShortcuts". It builds the per-package object through the injected factory and
 * runs it synchronously.
 */
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Shortcuts;

public class WindowsPackageShortcutsManager : IWindowsPackageShortcutsManager
{
    private readonly ILogger logger;

    private readonly Func<MSPackage, IWindowsPackageShortcuts> windowsPackageShortcutsFactory;

    public WindowsPackageShortcutsManager(ILogger logger,
        Func<MSPackage, IWindowsPackageShortcuts> windowsPackageShortcutsFactory)
    {
        this.logger = logger;
        this.windowsPackageShortcutsFactory = windowsPackageShortcutsFactory;
    }

    #region IWindowsPackageShortcutsManager implementation
    
    public Task EnsureShortcutsAsync(CancellationToken cancellationToken)
    {
        logger.LogInfo("WindowsPackageShortcutsManager.EnsureShortcutsAsync: Starting...");
        using CrossProcessSynchronizationMutex mutex = new("WindowsPackageShortcuts");
        // WaitOne is called before the package is read. The using declaration disposes the mutex
        // only when the method returns, after EnsureShortcuts has finished or thrown.
        mutex.WaitOne();

        MSPackage package = MSPackage.Current;
        IWindowsPackageShortcuts windowsPackageShortcuts = windowsPackageShortcutsFactory.Invoke(package);
        windowsPackageShortcuts.EnsureShortcuts();

        logger.LogInfo("WindowsPackageShortcutsManager.EnsureShortcutsAsync: Finished.");
        // All work has already completed synchronously, so the returned task is already finished.
        return Task.CompletedTask;
    }
    
    #endregion
}
