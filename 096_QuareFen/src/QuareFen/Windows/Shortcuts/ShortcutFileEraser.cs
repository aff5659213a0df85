using System.IO;
using QuareFen.Core.Contracts.Interfaces;
using System.Globalization;
using System.Runtime.InteropServices;

namespace QuareFen.Windows.Shortcuts;

/// <summary>
/// Default <see cref="IShortcutFileEraser"/> implementation. File.Delete Task.Run per-file
/// with a capped retry loop + one final SHChangeNotify(ASSOCCHANGED).
/// </summary>
public sealed class ShortcutFileEraser : IShortcutFileEraser
{
    /// <summary>
    /// Each file gets about one second of retries, 50 ms apart, so roughly 20 attempts at most.
    /// </summary>
    private static readonly TimeSpan PerFileRetryBudget = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(50);

    private const int SHCNE_DELETE = 0x00000004;
    private const int SHCNE_ASSOCCHANGED = 0x08000000;
    private const uint SHCNF_PATHW = 0x00000005;
    private const uint SHCNF_IDLIST = 0x00000000;

    private readonly ILogger logger;

    [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", CharSet = CharSet.Unicode)]
    private static extern void SHChangeNotify(int wEventId, uint uFlags, [MarshalAs(UnmanagedType.LPWStr)] string dwItem1, IntPtr dwItem2);

    [DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
    private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    public ShortcutFileEraser(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Blocks until every per-file task has finished, then sends one association-changed
    /// notification so the shell refreshes once for the whole batch.
    /// </summary>
    public void EraseAllAndNotifyShell(IReadOnlyList<string> shortcutFilePaths)
    {
        if (shortcutFilePaths == null || shortcutFilePaths.Count == 0)
            return;

        // Parallel tasks, one per file. Each task retries on failure so a transient
        // sharing violation on one must not starve the others.
        Task[] tasks = new Task[shortcutFilePaths.Count];
        for (int i = 0; i < shortcutFilePaths.Count; i++)
        {
            string path = shortcutFilePaths[i];
            // The path is copied into a local first, so each lambda captures its own path and not
            // the loop variable.
            tasks[i] = Task.Run(() => EraseSingleWithRetry(path));
        }

        try
        {
            Task.WaitAll(tasks);
        }
        catch (Exception ex)
        {
            // Individual task exceptions are already swallowed + logged in EraseSingleWithRetry;
            // this outer catch just surfaces any Task.WaitAll edge case.
            logger.LogWarn("ShortcutFileEraser.EraseAllAndNotifyShell: one or more deletions threw.", ex);
        }

        // One final ASSOCCHANGED notify after the batch.
        try
        {
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            logger.LogWarn("ShortcutFileEraser.EraseAllAndNotifyShell: SHChangeNotify(ASSOCCHANGED) failed.", ex);
        }
    }

    private void EraseSingleWithRetry(string shortcutFilePath)
    {
        if (string.IsNullOrEmpty(shortcutFilePath))
            return;

        // DateTime.Now is the local wall clock, so a clock change during the loop can make the
        // retry budget longer or shorter.
        DateTime deadline = DateTime.Now + PerFileRetryBudget;
        Exception lastException = null;
        do
        {
            try
            {
                // A file already gone counts as success and is not retried or logged.
                if (!File.Exists(shortcutFilePath))
                    return;

                File.Delete(shortcutFilePath);
                // SHCNE_DELETE tells Explorer + subscribers that this .lnk is gone so Desktop
                // / Start-menu enumeration updates without waiting for the shell watcher.
                SHChangeNotify(SHCNE_DELETE, SHCNF_PATHW, shortcutFilePath, IntPtr.Zero);
                return;
            }
            catch (Exception ex)
            {
                // Retry on any deletion exception, bounded by PerFileRetryBudget (1s) - swallow to
                // preserve the "uninstall still completes" guarantee
                lastException = ex;
                if (DateTime.Now >= deadline)
                    break;
                try { Thread.Sleep(RetryDelay); } catch (Exception) { }
            }
        }
        while (true);

        // Logged only once the budget is used up, and then with the last exception alone.
        logger.LogWarn(string.Format(
            CultureInfo.InvariantCulture,
            "ShortcutFileEraser: failed to delete '{0}' within {1}s retry budget.",
            shortcutFilePath,
            PerFileRetryBudget.TotalSeconds), lastException);
    }
}
