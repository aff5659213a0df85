/*
 * Listens for the two end-session messages and, on the first one seen, checks whether this app's
 * package is being removed. The package full name comes from the registry info. The uninstall
 * detector gets the poll timings. Only a confirmed removal goes on to the update check, and each
 * consumer is then called with that update flag. A lock and a flag make the check run at most once
 * per handler instance. This holds even when detection throws; the exception is logged and not
 * rethrown.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Correlates the shared <see cref="WindowsMessageProcessor"/>'s
/// WM_QUERYENDSESSION/WM_ENDSESSION passes around an actual uninstall and notifies the registered
/// <see cref="IPackageUninstallConsumer"/>s before the package is deleted.
/// </summary>
public sealed class PackageUninstallWindowsMessageHandler : IWindowsMessageHandler
{
    private const int WM_QUERYENDSESSION = 0x0011;
    private const int WM_ENDSESSION = 0x0016;

    // How long the handler waits for the package registration to be marked for removal.
    private static readonly TimeSpan PollDeadline = TimeSpan.FromSeconds(2);
    /// <summary>
    /// Both timings go straight to TryDetectRemoveOf, which runs synchronously inside
    /// HandleMessage, so the message thread and the lock are held while it waits.
    /// </summary>
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);

    private readonly ILogger logger;
    private readonly IPackageUninstallDetector uninstallDetector;
    private readonly IPackageUpdateDetector updateDetector;
    private readonly IRegistryPackageInfo registryPackageInfo;
    private readonly IEnumerable<IPackageUninstallConsumer> consumers;

    /// <summary>
    /// Guards detectionHasRun, so a second end-session message cannot start another detection while
    /// one is running.
    /// </summary>
    private readonly object detectionLock = new();
    private bool detectionHasRun;

    public PackageUninstallWindowsMessageHandler(
        ILogger logger,
        IPackageUninstallDetector uninstallDetector,
        IPackageUpdateDetector updateDetector,
        IRegistryPackageInfo registryPackageInfo,
        IEnumerable<IPackageUninstallConsumer> consumers)
    {
        this.logger = logger;
        this.uninstallDetector = uninstallDetector;
        this.updateDetector = updateDetector;
        this.registryPackageInfo = registryPackageInfo;
        this.consumers = consumers;
    }

    /// <summary>
    /// The handled argument is ignored, and IntPtr.Zero is returned for every message, including
    /// those that are not end-session messages.
    /// </summary>
    public IntPtr HandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, bool handled)
    {
        switch (msg)
        {
            case WM_QUERYENDSESSION:
            case WM_ENDSESSION:
                lock (detectionLock)
                {
                    // Here a later message, such as WM_ENDSESSION after WM_QUERYENDSESSION, leaves
                    // without polling again.
                    if (detectionHasRun)
                    {
                        break;
                    }

                    try
                    {
                        NotifyConsumersIfUninstalling();
                    }
                    catch (Exception exception)
                    {
                        logger.LogWarn(nameof(PackageUninstallWindowsMessageHandler) + ".HandleMessage: uninstall detection failed; consumers were not notified.", exception);
                    }

                    // Report at most once per process lifetime — the session ends right after the
                    // first settled pass — and don't hold up the WM_ENDSESSION pass.
                    detectionHasRun = true;
                }

                break;
        }

        return IntPtr.Zero;
    }

    private void NotifyConsumersIfUninstalling()
    {
        string packageFullName = registryPackageInfo.FullName;

        // A false result ends the method quietly after a log line, so consumers hear only about a
        // removal the detector has confirmed.
        if (!uninstallDetector.TryDetectRemoveOf(packageFullName, PollDeadline, PollInterval))
        {
            logger.LogInfo(nameof(PackageUninstallWindowsMessageHandler) + ": no uninstall detected for this package within deadline; consumers not notified.");
            return;
        }

        // Only asked once a removal is confirmed; consumers receive this flag to tell an update
        // from a plain uninstall.
        bool isUpdate = updateDetector.IsBeingUpdated(packageFullName);
        logger.LogInfo($"{nameof(PackageUninstallWindowsMessageHandler)}: removal of '{packageFullName}' detected (update: {isUpdate}); notifying consumers.");

        foreach (IPackageUninstallConsumer consumer in consumers)
        {
            // Each consumer has its own try, so one consumer that throws is logged and the rest
            // are still notified.
            try
            {
                consumer.OnPackageUninstalling(isUpdate);
            }
            catch (Exception exception)
            {
                logger.LogError($"{nameof(PackageUninstallWindowsMessageHandler)}: consumer {consumer.GetType().Name} threw.", exception);
            }
        }
    }
}
