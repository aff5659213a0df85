using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using QuareFen.Core.Contracts;
using OfficeSuite.TagManager.GarnoVia.Evaluation;
using OfficeSuite.TagManager.GarnoVia.Rules;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using OfficeSuite.TagManager.Threading;

namespace OfficeSuite.TagManager.GarnoVia.Types;

/// <summary>
/// The capability to take an immutable read view. A caller holding an <see cref="ITagManagerProxy"/>
/// uses it; the proxy itself is the <see cref="ITagManagerSnapshotSource"/> that answers the call.
/// </summary>
public static class TagManagerProxyExtensions
{
    /// <summary>
    /// An immutable view of the data layer, taken once: rule overlays, platform seeds, writes
    /// and overrides the proxy has observed at that moment. Later
    /// <see cref="ITagManagerProxy.UpdateDataLayerVariable"/> or
    /// <see cref="ITagManagerProxy.OverrideVariable"/> calls change the proxy,
    /// not the view already taken.
    /// For a proxy that cannot take one, every read falls through to the proxy.
    /// </summary>
    public static ITagManagerReader Snapshot(this ITagManagerProxy proxy)
    {
        ArgumentNullException.ThrowIfNull(proxy);
        // Only a snapshot source can freeze state; any other proxy is returned itself, so its
        // reads stay live.
        return proxy is ITagManagerSnapshotSource snapshots ? snapshots.TakeSnapshot() : proxy;
    }

    /// <summary>
    /// A read view that shadows one key with one value — the value a caller does not fetch but has
    /// in hand. Every other key falls through to the view below it.
    /// </summary>
    public static ITagManagerReader Snapshot(this ITagManagerProxy proxy, string dataLayerKey, string dataLayerValue)
    {
        ArgumentNullException.ThrowIfNull(proxy);
        ArgumentNullException.ThrowIfNull(dataLayerKey);
        // Without a snapshot source, the overlay answers the one key and delegates every other key
        // to the live proxy.
        return proxy is ITagManagerSnapshotSource snapshots
            ? snapshots.TakeSnapshot(dataLayerKey, dataLayerValue)
            : new ParameterOverlay(proxy, dataLayerKey, dataLayerValue);
    }

    /// <summary>
    /// The container release the current view holds: the server's <c>containerVersionId</c>, taken
    /// from the rules release.
    /// </summary>
    public static bool TryGetContainerVersion(this ITagManagerProxy proxy, out long versionId)
    {
        ArgumentNullException.ThrowIfNull(proxy);
        if (proxy is ITagManagerContainerSource containers)
        {
            return containers.TryGetContainerVersion(out versionId);
        }

        // Zero is only a placeholder; callers must check the return value.
        versionId = 0;
        return false;
    }

    private sealed class ParameterOverlay : ITagManagerReader
    {
        private readonly ITagManagerProxy proxy;
        private readonly string parameterKey;
        private readonly string parameterValue;

        internal ParameterOverlay(ITagManagerProxy proxy, string key, string value)
        {
            this.proxy = proxy;
            parameterKey = key;
            parameterValue = value;
        }

        public bool TryGetBool(string key, out bool value) =>
            Answers(key) ? bool.TryParse(parameterValue, out value) : proxy.TryGetBool(key, out value);

        public bool TryGetString(string key, out string value)
        {
            if (Answers(key))
            {
                value = parameterValue;
                // An empty value counts as absent, so TryGetString reports false for "".
                return value.Length != 0;
            }

            return proxy.TryGetString(key, out value);
        }

        public bool TryGetInt(string key, out int value) =>
            Answers(key)
                ? int.TryParse(parameterValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                : proxy.TryGetInt(key, out value);

        public bool TryGetUInt(string key, out uint value) =>
            Answers(key)
                ? uint.TryParse(parameterValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                : proxy.TryGetUInt(key, out value);

        public bool TryGetVersion(string key, out Version value) =>
            Answers(key) ? Version.TryParse(parameterValue, out value) : proxy.TryGetVersion(key, out value);

        private bool Answers(string asked) =>
            parameterValue is not null && string.Equals(asked, parameterKey, StringComparison.Ordinal);
    }
}

/// <summary>
/// The application's single source of truth for Tag Manager state. Rule evaluation asks it for
/// typed configuration values, the applicative layer records the data-layer variables a
/// container works from, and one state snapshot preserves their precedence.
/// </summary>
public sealed partial class TagManagerProxy : ITagManagerProxy, ITagManagerReader, ITagManagerSnapshotSource, ITagManagerContainerSource, IDisposable
{
    private const string LoadFailedMessage = "Failed to load tag manager json config.";
    private const string ChangedOperation = "raising Changed";
    private const string FailureReportOperation = "reporting a failed read of TagManager.json";
    private readonly Owned<ITagManagerRulesSource> rules;
    private readonly ITagManagerMonitoring monitoring;
    private readonly ITagManagerLogger logger;

    /// <summary>
    /// The current state, replaced whole by every change: a container release, a data-layer
    /// write or an override. Readers take one copy and answer from it; every change swaps it
    /// under <see cref="Interlocked.CompareExchange{T}(ref T, T, T)"/>, so a write after adoption
    /// does not erase the release.
    /// </summary>
    private TagManagerState state;

    /// <summary>
    /// The single-entry memo behind <see cref="TakeSnapshot(string, string)"/>.
    /// Overwritten, never evicted, retaining the last base view.
    /// Lossless: <see cref="TagManagerState.WithWrite"/> returns the same object on an unchanged
    /// pair, so memo identity holds exactly while the forwarded result is the one the memo would have
    /// returned.
    /// </summary>
    private Overlay? lastOverlay;

    /// <summary>
    /// The latest read failure a caller was told about. Only an advance is reported, and the count
    /// of reads that failed since the last report rides along.
    /// </summary>
    private long reportedFailureSequence;

    /// <summary>
    /// Set when the first release is adopted; a first read that finds only the seed waits on it.
    /// </summary>
    private readonly ManualResetEvent firstReadSettled = new(initialState: false);

    /// <summary>
    /// Nonzero once the proxy is disposed: a release published after that is not adopted and
    /// <see cref="Changed"/> is no longer raised.
    /// </summary>
    private int disposed;

    /// <param name="rules">
    /// The sole producer of release snapshots, owned by this proxy.
    /// </param>
    /// <remarks>
    /// A parse may be in flight when this returns, and every operation before it lands works
    /// against the seed.
    /// </remarks>
    public TagManagerProxy(
        Owned<ITagManagerRulesSource> rules,
        SetupVariables setupVariables,
        ITagManagerMonitoring monitoring,
        ITagManagerLogger logger)
    {
        ITagManagerRulesSource source = rules.Value ?? throw new ArgumentNullException(nameof(rules));
        ArgumentNullException.ThrowIfNull(setupVariables);
        this.rules = rules;
        this.monitoring = monitoring ?? throw new ArgumentNullException(nameof(monitoring));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // The seeds are copied into the state here, so SetupVariables additions made after
        // construction are not seen.
        state = TagManagerState.Seeded(setupVariables.GetVariables(), monitoring);
        foreach (KeyValuePair<string, string> variable in state.DataLayer.Seeds)
        {
            LogDataLayerVariable(variable.Key, variable.Value);
        }

        // Subscription precedes both the snapshot and the latest failure of an already
        // running source, so a release or failure landing in between is not lost.
        source.Published += OnPublished;
        // Both handlers are attached before Current and LatestFailure are read; reading first
        // could miss a release or failure raised in between. Adopt and Report tolerate seeing the
        // same item twice.
        source.LoadFailed += OnLoadFailed;
        RulesSnapshot? published = source.Current;
        if (published is not null)
        {
            Adopt(published);
        }

        RulesLoadFailure? failure = source.LatestFailure;
        if (failure is not null)
        {
            Report(failure);
        }
    }

    /// <param name="proxyConfig">
    /// The container's read target, supplied by the application.
    /// </param>
    public TagManagerProxy(
        ProxyConfig proxyConfig,
        ITagManagerJsonParser parser,
        SetupVariables setupVariables,
        ITagManagerMonitoring monitoring,
        ITagManagerLogger logger)
        : this(
            Ownership.Transfer<ITagManagerRulesSource>(new TagManagerRulesSource(
                proxyConfig ?? throw new ArgumentNullException(nameof(proxyConfig)),
                parser ?? throw new ArgumentNullException(nameof(parser)),
                logger ?? throw new ArgumentNullException(nameof(logger)),
                TagManagerTimings.Default)),
            setupVariables,
            monitoring,
            logger)
    {
    }

    /// <remarks>
    /// Raised when a release is adopted after the first one; the caller re-reads what it shows.
    /// </remarks>
    public event EventHandler? Changed;

    public bool TryGetBool(string key, out bool value)
    {
        TagManagerState observed = Volatile.Read(ref state);
        // Overrides are checked before Settled, so an override answers without waiting for the
        // first release. An override that fails to parse falls through to the settled state.
        return observed.TryGetOverrideBool(key, out value) || Settled(observed).TryGetBool(key, out value);
    }

    public bool TryGetString(string key, out string value)
    {
        TagManagerState observed = Volatile.Read(ref state);
        return observed.TryGetOverrideString(key, out value) || Settled(observed).TryGetString(key, out value);
    }

    public bool TryGetInt(string key, out int value)
    {
        TagManagerState observed = Volatile.Read(ref state);
        return observed.TryGetOverrideInt(key, out value) || Settled(observed).TryGetInt(key, out value);
    }

    public bool TryGetUInt(string key, out uint value)
    {
        TagManagerState observed = Volatile.Read(ref state);
        return observed.TryGetOverrideUInt(key, out value) || Settled(observed).TryGetUInt(key, out value);
    }

    /// <remarks>No override reads a version, so this is always resolution.</remarks>
    public bool TryGetVersion(string key, out Version value) =>
        Settled(Volatile.Read(ref state)).TryGetVersion(key, out value);

    public void UpdateDataLayerVariable(string key, string? value)
    {
        ArgumentNullException.ThrowIfNull(key);
        // Only a write that changes the data layer is logged; rewriting an equal value changes
        // nothing and logs nothing.
        if (Replace(static (current, name, text) => current.WithWrite(name, text), key, value))
        {
            LogDataLayerVariable(key, value);
        }
    }

    public void OverrideVariable(string key, string value)
    {
        ArgumentNullException.ThrowIfNull(key);
        // The value is not null-checked; an override persists across release swaps because it
        // lives outside the data layer.
        Replace(static (current, name, text) => current.WithOverride(name, text), key, value);
    }

    /// <remarks>
    /// Diagnostic: it waits for the first release.
    /// </remarks>
    public IEnumerable<KeyValuePair<string, string>> GetDataLayerVariables() =>
        Settled(Volatile.Read(ref state)).DataLayer.Combined();

    public ITagManagerReader TakeSnapshot() => Settled(Volatile.Read(ref state));

    /// <remarks>
    /// <see langword="false"/> unless the adopted release came from the server. Then the
    /// caller falls back to whatever it normally reads without the id.
    /// </remarks>
    public bool TryGetContainerVersion(out long versionId)
    {
        // This waits for the first release, like every other read through Settled.
        RulesSnapshot? rules = Settled(Volatile.Read(ref state)).Rules;
        if (rules is not null && rules.Origin == RulesOrigin.File)
        {
            versionId = rules.ContainerVersionId;
            return true;
        }

        versionId = 0;
        return false;
    }

    public ITagManagerReader TakeSnapshot(string dataLayerKey, string? dataLayerValue)
    {
        ArgumentNullException.ThrowIfNull(dataLayerKey);
        TagManagerState settled = Settled(Volatile.Read(ref state));
        Overlay? observed = Volatile.Read(ref lastOverlay);
        // The cached reader is reused only if base state, key and value all match; the base is
        // compared by reference, so any later write or release misses the cache.
        if (observed is not null
            && ReferenceEquals(observed.Base, settled)
            && string.Equals(observed.Key, dataLayerKey, StringComparison.Ordinal)
            && string.Equals(observed.Value, dataLayerValue, StringComparison.Ordinal))
        {
            return observed.Reader;
        }

        TagManagerState written = settled.WithWrite(dataLayerKey, dataLayerValue);
        // A write that changes nothing returns the base state itself, which needs no cache entry.
        if (!ReferenceEquals(written, settled))
        {
            // The memo takes the snapshot only on a genuine change.
            Volatile.Write(ref lastOverlay, new Overlay(settled, dataLayerKey, dataLayerValue, written));
        }

        return written;
    }

    /// <remarks>
    /// Returns a ready state, starting the first read and waiting for its release while only the
    /// seed is held.
    /// </remarks>
    private TagManagerState Settled(TagManagerState observed)
    {
        // Once a release is adopted, IsReady stays true in every later state, so this fast path
        // never blocks.
        if (observed.IsReady)
        {
            return observed;
        }

        // The barrier is idempotent: the first caller starts, later callers return at once, and
        // everyone waits on the same settlement signal.
        rules.Value.RunFirstReadIfNotStarted();
        // State is re-read after starting the read, because the first read may already have
        // settled.
        TagManagerState current = Volatile.Read(ref state);
        if (!current.IsReady)
        {
            long waitStarted = Stopwatch.GetTimestamp();
            // Waits with no timeout: if the first release never arrives, the caller blocks
            // indefinitely.
            BlockingWait.WaitWithoutPumping(firstReadSettled, Timeout.InfiniteTimeSpan);
            logger.LogDebug($"[TagManagerTiming] first read waited {Stopwatch.GetElapsedTime(waitStarted).TotalMilliseconds:F1} ms for TagManager.json (thread {Environment.CurrentManagedThreadId})");
            current = Volatile.Read(ref state);
        }

        return current;
    }

    private bool Replace(Func<TagManagerState, string, string?, TagManagerState> change, string key, string? value)
    {
        TagManagerState observed = Volatile.Read(ref state);
        while (true)
        {
            // Runs change again on each retry against the newest state, so a concurrent release or
            // write is kept instead of overwritten.
            TagManagerState replaced = change(observed, key, value);
            if (ReferenceEquals(replaced, observed))
            {
                // An unchanged result ends the loop without a swap; the caller is told nothing was
                // written.
                return false;
            }

            TagManagerState witness = Interlocked.CompareExchange(ref state, replaced, observed);
            if (ReferenceEquals(witness, observed))
            {
                return true;
            }

            observed = witness;
        }
    }

    private void OnPublished(object? sender, RulesPublishedEventArgs e)
    {
        // A parse that finished after the owner disposed it has nothing to answer for anymore.
        if (Volatile.Read(ref disposed) == 0)
        {
            Adopt(e.Rules);
        }
    }

    private void OnLoadFailed(object? sender, RulesLoadFailedEventArgs e) => Report(e.Failure);

    /// <remarks>
    /// The first release settles the first-read barrier. A later release raises the event, and the
    /// caller re-reads what it shows.
    /// </remarks>
    private void Adopt(RulesSnapshot rules)
    {
        TagManagerState observed = Volatile.Read(ref state);
        while (true)
        {
            // WithRules returns the same state for a release no newer than the one held, so
            // duplicates and stale releases end here.
            TagManagerState adopted = observed.WithRules(rules);
            if (ReferenceEquals(adopted, observed))
            {
                return;
            }

            TagManagerState witness = Interlocked.CompareExchange(ref state, adopted, observed);
            if (ReferenceEquals(witness, observed))
            {
                // Whether this adoption was the first depends on the state actually replaced, not
                // the one first read, so only one adoption sets the barrier.
                if (observed.IsReady)
                {
                    RaiseChangedUnlessDisposed();
                }
                else
                {
                    firstReadSettled.Set();
                }

                return;
            }

            observed = witness;
        }
    }

    private void RaiseChangedUnlessDisposed()
    {
        if (Volatile.Read(ref disposed) != 0)
        {
            return;
        }

        try
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception exception)
        {
            // A throwing Changed handler is logged, so it cannot fail the adopting thread or the
            // publishing source.
            logger.LogError("[TagManager] raising Changed failed.", exception);
        }
    }

    /// <remarks>
    /// An unchanged failure reports nothing again — the source counts the failed reads, and the
    /// count rides along with the next report.
    /// </remarks>
    private void Report(RulesLoadFailure failure)
    {
        while (true)
        {
            long reported = Interlocked.Read(ref reportedFailureSequence);
            // Sequences only grow; an equal or older failure was already reported.
            if (failure.Sequence <= reported)
            {
                return;
            }

            long witness = Interlocked.CompareExchange(ref reportedFailureSequence, failure.Sequence, reported);
            if (witness == reported)
            {
                // The gap since the last report counts the failed reads: reported 3 and sequence 7
                // gives "4 reads failed".
                long reads = failure.Sequence - reported;
                string message = reads == 1
                    ? LoadFailedMessage
                    : $"Failed to load tag manager json config: {reads} reads failed.";
                // Off the read caller: a monitoring SDK below the sink may block.
                TaskFaults.LogFaults(Task.Run(() =>
                {
                    monitoring.SendError(message, failure.Exception);
                    logger.LogError(message, failure.Exception);
                }), logger, FailureReportOperation);
                return;
            }
        }
    }

    private void LogDataLayerVariable(string key, string? value)
    {
        logger.LogDebug($"setMTMVar {key} = {value}");
    }

    /// <summary>
    /// The memo entry of <see cref="TakeSnapshot(string, string)"/>: the settled base state, the
    /// data-layer entry written over it, and the resulting state.
    /// </summary>
    private sealed record Overlay(TagManagerState Base, string Key, string? Value, TagManagerState Reader);
}
