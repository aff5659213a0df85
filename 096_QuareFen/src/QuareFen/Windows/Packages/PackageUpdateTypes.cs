/*
 * Supplies null-object versions of the uninstall consumer and the update repository, which store
 * and report nothing, plus a detector built on the current user's package catalog events. A
 * PackageUninstalling event sets a per-full-name manual-reset signal. TryDetectRemoveOf waits on
 * that same signal, so detection works whether the event fires before or during the wait. A
 * PackageUpdating event records the full name in a set that IsBeingUpdated queries. Subscription
 * failures are only logged, and Dispose unsubscribes and disposes every signal.
 */
using System.Globalization;
using QuareFen.Core.Contracts.Interfaces;
using Windows.ApplicationModel;
using WFoundation = Windows.Foundation;
using WAppModel = Windows.ApplicationModel;

namespace QuareFen.Windows.Packages
{
    /// <summary>Null-object default; ignores uninstall notifications.</summary>
    public sealed class NullPackageUninstallConsumer : IPackageUninstallConsumer
    {
        public void OnPackageUninstalling(bool isUpdate) { /* intentionally empty */ }
    }

    /// <summary>Null-object default; stores nothing and reads nothing.</summary>
    public sealed class NullPackageUpdateRepository : IPackageUpdateRepository
    {
        public void ClearStagedUpdateInfo() { /* intentionally empty */ }

        public void ClearFirstUninstallAttemptDate() { /* intentionally empty */ }

        public void WriteStagedUpdateInfo(PackageUpdateInfo packageUpdateInfo) { /* intentionally empty */ }

        /// <summary>
        /// Always returns false with a null value, so nothing written earlier is ever read back.
        /// </summary>
        public bool TryReadStagedUpdateInfo(out PackageUpdateInfo? packageUpdateInfo)
        {
            packageUpdateInfo = null;
            return false;
        }

        public void WriteLastKnownVersion(Version version) { /* intentionally empty */ }

        public bool TryReadLastKnownVersion(out Version? currentVersion)
        {
            currentVersion = null;
            return false;
        }

        public void WriteFirstUninstallAttemptDate(DateTimeOffset firstUninstallAttemptDate) { /* intentionally empty */ }

        public bool TryReadFirstUninstallAttemptDate(out DateTimeOffset firstUninstallAttemptDate)
        {
            // MinValue is just the required out value; the false result tells the caller it
            // carries no meaning.
            firstUninstallAttemptDate = DateTimeOffset.MinValue;
            return false;
        }
    }

    /// <summary>
    /// Default uninstall / update detector backed by
    /// <c>Windows.ApplicationModel.PackageCatalog.PackageUninstalling</c> and
    /// <c>PackageUpdating</c> for the current user.
    /// One ManualResetEventSlim per package full name is created on first request and
    /// reused for the detector's lifetime, so a waiter attaching after the
    /// PackageUninstalling event has fired still observes the signalled state.
    /// </summary>
    public sealed class PackageCatalogPackageUninstallDetector : IPackageUninstallDetector, IPackageUpdateDetector, IDisposable
    {
        private readonly ILogger logger;
        /// <summary>
        /// Null when OpenForCurrentUser throws; then neither event is subscribed, no signal is ever
        /// set and no package is ever reported as updating.
        /// </summary>
        private readonly global::Windows.ApplicationModel.PackageCatalog? packageCatalog;
        /// <summary>
        /// Stored so Dispose can remove the same delegate instance that was added.
        /// </summary>
        private readonly global::Windows.Foundation.TypedEventHandler<global::Windows.ApplicationModel.PackageCatalog, global::Windows.ApplicationModel.PackageUninstallingEventArgs>? uninstallingHandler;
        private readonly global::Windows.Foundation.TypedEventHandler<global::Windows.ApplicationModel.PackageCatalog, global::Windows.ApplicationModel.PackageUpdatingEventArgs>? updatingHandler;

        // Locks map mutation.
        private readonly object signalsLock = new();
        /// <summary>
        /// Keyed case-insensitively by package full name; both waiters and the uninstalling handler
        /// add entries, and only Dispose removes them.
        /// </summary>
        private readonly Dictionary<string, ManualResetEventSlim> signalsByFullName
            = new(StringComparer.OrdinalIgnoreCase);

        // Full names of packages reported by the PackageUpdating event.
        private readonly object updatingLock = new();
        /// <summary>
        /// OnPackageUpdating adds names and nothing removes them, so a package stays reported as
        /// updating for the detector's lifetime.
        /// </summary>
        private readonly HashSet<string> updatingFullNames
            = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Subscribes to both catalog events; each subscription failure is logged as a warning
        /// instead of thrown, so construction does not fail on them.
        /// </summary>
        public PackageCatalogPackageUninstallDetector(ILogger logger)
        {
            this.logger = logger;

            try
            {
                packageCatalog = global::Windows.ApplicationModel.PackageCatalog.OpenForCurrentUser();
                uninstallingHandler = OnPackageUninstalling;
                packageCatalog.PackageUninstalling += uninstallingHandler;
            }
            catch (Exception ex)
            {
                this.logger.LogWarn(
                    "PackageCatalogPackageUninstallDetector: failed to subscribe to "
                    + "PackageCatalog.PackageUninstalling.", ex);
            }

            // PackageUpdating is only attempted on an opened catalog; on failure the handler is
            // cleared so Dispose skips removing it.
            if (packageCatalog != null)
            {
                try
                {
                    updatingHandler = OnPackageUpdating;
                    packageCatalog.PackageUpdating += updatingHandler;
                }
                catch (Exception ex)
                {
                    updatingHandler = null;
                    this.logger.LogWarn(
                        "PackageCatalogPackageUninstallDetector: failed to subscribe to "
                        + "PackageCatalog.PackageUpdating.", ex);
                }
            }
        }

        /// <summary>
        /// True only if a PackageUpdating event has already been seen for this full name, compared
        /// case-insensitively; a null or empty name gives false.
        /// </summary>
        public bool IsBeingUpdated(string packageFullName)
        {
            if (string.IsNullOrEmpty(packageFullName)) return false;
            lock (updatingLock)
            {
                return updatingFullNames.Contains(packageFullName);
            }
        }

        /// <summary>
        /// Blocks for up to maxWait on the per-name signal and returns true once
        /// PackageUninstalling has fired for that name, even if it fired before this call, because
        /// the signal is never reset. Example: the event fires, then a caller waits with a
        /// 10-second limit, and Wait returns true at once. Exceptions from Wait, such as an invalid
        /// timeout or a signal already disposed by Dispose, are logged and reported as false.
        /// </summary>
        public bool TryDetectRemoveOf(string packageFullName, TimeSpan maxWait, TimeSpan pollInterval)
        {
            if (string.IsNullOrEmpty(packageFullName)) return false;

            var signal = GetOrCreateSignal(packageFullName);

            try
            {
                return signal.Wait(maxWait);
            }
            catch (Exception ex)
            {
                logger.LogWarn("PackageCatalogPackageUninstallDetector.TryDetectRemoveOf: wait failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the signal for the uninstalling package, creating it if no waiter has asked yet, so
        /// a later TryDetectRemoveOf still sees it; exceptions are logged and do not leave the
        /// event callback.
        /// </summary>
        private void OnPackageUninstalling(
            global::Windows.ApplicationModel.PackageCatalog sender,
            global::Windows.ApplicationModel.PackageUninstallingEventArgs args)
        {
            try
            {
                // Any link in the chain may be null; a missing or empty full name is ignored.
                var fullName = args?.Package?.Id?.FullName;
                if (string.IsNullOrEmpty(fullName)) return;

                var signal = GetOrCreateSignal(fullName);
                signal.Set();
                logger.LogInfo(string.Format(CultureInfo.InvariantCulture, "PackageCatalogPackageUninstallDetector: PackageUninstalling fired for '{0}'.", fullName));
            }
            catch (Exception ex)
            {
                logger.LogWarn("PackageCatalogPackageUninstallDetector.OnPackageUninstalling: handler threw.", ex);
            }
        }

        /// <summary>
        /// Records the source package's full name; the log line is written only when the name is
        /// newly added, so repeated events for one package log once.
        /// </summary>
        private void OnPackageUpdating(
            global::Windows.ApplicationModel.PackageCatalog sender,
            global::Windows.ApplicationModel.PackageUpdatingEventArgs args)
        {
            try
            {
                var fullName = args?.SourcePackage?.Id?.FullName;
                if (string.IsNullOrEmpty(fullName)) return;

                bool added;
                lock (updatingLock)
                {
                    added = updatingFullNames.Add(fullName);
                }
                if (added)
                    logger.LogInfo(string.Format(CultureInfo.InvariantCulture, "PackageCatalogPackageUninstallDetector: PackageUpdating fired for '{0}'.", fullName));
            }
            catch (Exception ex)
            {
                logger.LogWarn("PackageCatalogPackageUninstallDetector.OnPackageUpdating: handler threw.", ex);
            }
        }

        /// <summary>
        /// The lock makes a racing waiter and handler get the same instance, so a Set from the
        /// handler reaches the waiter; names that differ only in case share one signal.
        /// </summary>
        private ManualResetEventSlim GetOrCreateSignal(string fullName)
        {
            lock (signalsLock)
            {
                if (!signalsByFullName.TryGetValue(fullName, out var signal))
                {
                    signal = new ManualResetEventSlim(initialState: false);
                    signalsByFullName[fullName] = signal;
                }
                return signal;
            }
        }

        /// <summary>
        /// Each unsubscription has its own try so a failure in one skips neither the other nor the
        /// signal disposal; signals are disposed and the map cleared under the same lock
        /// GetOrCreateSignal uses.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (packageCatalog is not null && uninstallingHandler is not null)
                {
                    packageCatalog.PackageUninstalling -= uninstallingHandler;
                }
            }
            catch (Exception) { /* swallow during teardown */ }

            try
            {
                if (packageCatalog is not null && updatingHandler is not null)
                {
                    packageCatalog.PackageUpdating -= updatingHandler;
                }
            }
            catch (Exception) { /* swallow during teardown */ }

            lock (signalsLock)
            {
                foreach (var kv in signalsByFullName)
                {
                    try { kv.Value.Dispose(); } catch (Exception) { }
                }
                signalsByFullName.Clear();
            }
        }
    }
}
