using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Immutable;
using OfficeSuite.TagManager.IO;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.Threading;
using System.Diagnostics;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

/// <summary>
/// Publishes the rules in TagManager.json as immutable snapshots. The downloader replaces the
/// file while the container runs, so the source watches it and builds a new snapshot on every
/// reload: the build waits out the file's lock, retries when the lock stays unavailable, and a
/// pass whose content was already published is skipped.
///
/// Building the rules, the reload loop and the watcher retries run on the thread pool without
/// the caller's execution context.
/// </summary>
public sealed class TagManagerRulesSource : ITagManagerRulesSource
{
    // Diagnostics name the operation: the first read, a reload, or a delayed retry.
    private const string FirstReadOperation = "the first read of TagManager.json";
    private const string ReloadOperation = "a read of TagManager.json";
    private const string RetryOperation = "a retry of the TagManager.json read";

    private const string PoolThread = "pool";          // builds that run on the thread pool
    private const string CallingThread = "calling thread"; // the first pass done on the caller

    // The longest wait a timer accepts as milliseconds.
    private static readonly TimeSpan LongestRetryDelay = TimeSpan.FromMilliseconds(uint.MaxValue - 1L);

    private readonly ProxyConfig files;
    private readonly ITagManagerJsonParser parser;
    private readonly ITagManagerLogger logger;
    private readonly TagManagerTimings timings;
    private readonly string directory;
    private readonly string jsonName;

    private readonly object gate = new();
    private readonly CancellationTokenSource disposal = new();

    // The state below changes only under gate. loadPending keeps a reload request that arrives
    // while the loop runs, so the loop does not exit while a request is pending. loopRunning
    // marks the loop as running. firstReadDone holds the loop behind the first read.
    private bool loadPending;
    private bool loopRunning;
    private bool firstReadDone;
    private bool disposed;

    // One-time markers for the interlocked operations below; the compare-exchanges target ints,
    // so these are ints rather than bools.
    private int started;
    private int firstReadClaim;

    // The moment Start ran, the origin of the timing diagnostics.
    private long startTimestamp;

    // The watcher that tells the source when a file is renamed to TagManager.json.
    // watcherFailures counts watcher failures since the last rename, which resets the retry
    // backoff.
    private FileSystemWatcher? watcher;
    private int watcherFailures;

    // lockRetryIndex is the position in timings.RetryDelays for the next lock retry; it starts
    // over whenever a read completes. lockRetryCancellation cancels the retry that is waiting.
    private int lockRetryIndex;
    private CancellationTokenSource? lockRetryCancellation;

    // These are read without the gate, so reads must see the latest publication.
    private RulesSnapshot? current;
    private RulesLoadFailure? latestFailure;

    private long generation;
    private long failureSequence;

    // The raw bytes of the last snapshot built from a file. A pass that reads the same bytes
    // rebuilds nothing.
    private byte[] lastPublishedBytes = Array.Empty<byte>();

    public TagManagerRulesSource(ProxyConfig files, ITagManagerJsonParser parser, ITagManagerLogger logger,
        TagManagerTimings timings)
    {
        this.files = files ?? throw new ArgumentNullException(nameof(files));
        this.parser = parser ?? throw new ArgumentNullException(nameof(parser));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.timings = timings ?? throw new ArgumentNullException(nameof(timings));

        // The retry delays are handed to timers later, so an out-of-range value would surface
        // far from here; bad timings never make it through.
        if (timings.LockRetryCount < 0 || timings.RetryDelays.IsDefault || timings.Clock is null)
            throw new ArgumentException("The timings need a lock retry count of zero or more, retry delays and a clock.", nameof(timings));

        // Each delay is bounded by LongestRetryDelay, the largest span a timer accepts; a larger
        // or negative value would only throw inside Task.Delay, at the first retry.
        foreach (var delay in timings.RetryDelays)
            if (delay < TimeSpan.Zero || delay > LongestRetryDelay)
                throw new ArgumentException($"A retry delay must be between zero and {LongestRetryDelay}; {delay} is not.", nameof(timings));

        // The watcher watches the file's folder, so the file must be named with one.
        var directory = Path.GetDirectoryName(files.JsonFileName);

        if (string.IsNullOrEmpty(directory))
            throw new ArgumentException("TagManager.json must be named with its folder.", nameof(files));

        this.directory = directory;
        jsonName = Path.GetFileName(files.JsonFileName);
    }

    public event EventHandler<RulesPublishedEventArgs>? Published;

    public event EventHandler<RulesLoadFailedEventArgs>? LoadFailed;

    public RulesSnapshot? Current => Volatile.Read(ref current);

    // The most recent load failure.
    public RulesLoadFailure? LatestFailure => Volatile.Read(ref latestFailure);

    /// <summary>
    /// Starts the source: reads and publishes the first snapshot on a thread pool thread, arming
    /// the file watcher first, while reload requests queue until it completes. Idempotent.
    /// </summary>
    /// <remarks>
    /// The first read runs off the calling thread, so returning here does not mean the rules are
    /// published.
    /// </remarks>
    public void Start()
    {
        // Only the first call gets past the exchange; later calls return without starting a second
        // first read.
        if (Interlocked.Exchange(ref started, 1) == 1)
            return;

        MarkStart();

        // The first read goes through the same firstReadClaim as RunFirstReadIfNotStarted, so
        // whichever claims first runs it and the other returns.
        TaskFaults.LogFaults(RunOnPool(ClaimAndRunFirstPassAsync), logger, FirstReadOperation);
    }

    /// <summary>
    /// Runs the first load on the calling thread when no first load has been claimed yet,
    /// arming the file watcher first.
    /// </summary>
    /// <remarks>
    /// The file's lock is tried once; when it is held, the first load is handed to the thread
    /// pool instead.
    /// </remarks>
    public void RunFirstReadIfNotStarted()
    {
        // Shares firstReadClaim with Start, so at most one first pass runs however the two are
        // mixed.
        if (Interlocked.CompareExchange(ref firstReadClaim, 1, 0) != 0)
            return;

        MarkStart();
        RunFirstPassInline();
    }

    public void RequestReload()
    {
        lock (gate)
        {
            if (disposed)
                return;

            loadPending = true;

            // Before the first pass ends, the request stays in loadPending and EndFirstPass starts
            // the loop; while the loop runs, it picks the request up on its next turn.
            if (!firstReadDone || loopRunning)
                return;

            // Set under gate, so only one caller starts the loop.
            loopRunning = true;
        }

        StartLoop();
    }

    /// <remarks>
    /// When nothing was published yet, waiters are released with the unavailable rules, so none
    /// is left waiting on a source that never publishes again.
    /// </remarks>
    public void Dispose()
    {
        // Decided under gate, so the snapshot SetUnavailable assigns is the one these waiters
        // are released with.
        RulesSnapshot? releasedWaiters = null;

        lock (gate)
        {
            if (disposed)
                return;

            disposed = true;

            // Only while nothing was ever published; an existing snapshot is kept so readers still
            // see the last rules.
            if (Volatile.Read(ref current) is null)
                releasedWaiters = SetUnavailable();
        }

        // Cancelling the reads also ends the lock waits and the pending retries.
        try { disposal.Cancel(); } catch (AggregateException ex) { logger.LogError("[TagManager] cancelling the TagManager.json reads failed.", ex); }

        // The exchange makes sure only one path, this one or the end of ArmWatcherIfNone, disposes
        // the watcher.
        Interlocked.Exchange(ref watcher, null)?.Dispose();

        // Raised outside gate, so handlers that call back into the source cannot deadlock on it.
        if (releasedWaiters is not null)
            try { RaisePublished(releasedWaiters); } catch (Exception) { }
    }

    // Starts the work on the thread pool without the caller's execution context flowing into
    // it.
    private static Task RunOnPool(Func<Task> work)
    {
        var started = Task.CompletedTask;

        WithoutExecutionContext(() => started = Task.Run(work));

        return started;
    }

    // Runs the start with the flow of the execution context suppressed, so the threads the
    // started work runs on do not carry the caller's context.
    private static void WithoutExecutionContext(Action start)
    {
        // SuppressFlow throws when flow is already suppressed, so the start runs directly in that
        // case.
        if (ExecutionContext.IsFlowSuppressed())
        {
            start();
            return;
        }

        using (ExecutionContext.SuppressFlow())
            start();
    }

    // Keeps the earliest moment.
    private void MarkStart() => Interlocked.CompareExchange(ref startTimestamp, Stopwatch.GetTimestamp(), 0);

    private Task ClaimAndRunFirstPassAsync()
    {
        if (Interlocked.CompareExchange(ref firstReadClaim, 1, 0) != 0)
            return Task.CompletedTask;

        return RunFirstPassAsync();
    }

    private async Task RunFirstPassAsync()
    {
        // The finally makes sure firstReadDone is set even when the pass faults, so requests
        // queued behind it are not held forever.
        try { await RunPassAsync().ConfigureAwait(false); }
        finally { EndFirstPass(); }
    }

    /// <remarks>
    /// The lock is taken without waiting. When another holder has it, the pass is handed to the
    /// thread pool, which waits for the lock, and the first pass ends there.
    /// </remarks>
    private void RunFirstPassInline()
    {
        bool handedToPool = false;

        try
        {
            if (disposal.IsCancellationRequested)
                return;

            ArmWatcherIfNone();

            long start = Stopwatch.GetTimestamp();

            FileContent content = default;
            Exception? lockFailure = null;

            try
            {
                // A retry count of 0 tries the lock once without waiting, so the calling thread is
                // never held on the downloader.
                using var release = FileStreamHelper.WaitForReadStream(files.LockFile, 0);
                content = ReadFile(start);
            }
            catch (IOException)
            {
                // The lock is held elsewhere: retry on the pool.
                handedToPool = true;
                // The pool pass ends the first pass itself, so handedToPool keeps the finally
                // below from ending it twice.
                TaskFaults.LogFaults(RunOnPool(RunFirstPassAsync), logger, FirstReadOperation);
                return;
            }
            catch (Exception ex)
            {
                lockFailure = ex;
            }

            // Settled outside the lock's using, so the lock is released before parsing and
            // publishing.
            SettleOnCallingThread(content, lockFailure);
        }
        finally
        {
            if (!handedToPool)
                EndFirstPass();
        }
    }

    // Completes or fails the first pass on the calling thread; any fault is reported rather than
    // thrown to the caller.
    private void SettleOnCallingThread(FileContent content, Exception? lockFailure)
    {
        try
        {
            if (lockFailure is null)
                Complete(content, CallingThread);
            else
                Fail(RulesLoadFailureKind.LockUnavailable, lockFailure, CallingThread);
        }
        catch (Exception ex)
        {
            TaskFaults.Report(logger, FirstReadOperation, ex);
        }
    }

    // A reload that arrived while the first pass ran gets its turn now.
    private void EndFirstPass()
    {
        lock (gate)
        {
            firstReadDone = true;

            // A request that arrived during the first pass left loopRunning false, so it is
            // started here; with none pending, the loop stays idle.
            if (!loadPending || loopRunning || disposed)
                return;

            loopRunning = true;
        }

        StartLoop();
    }

    private void StartLoop() => TaskFaults.LogFaults(RunOnPool(RunLoopAsync), logger, ReloadOperation);

    private async Task RunLoopAsync()
    {
        // When the loop leaves through a fault rather than its own exit, the finally block clears
        // loopRunning, or starts a fresh loop when a request is still pending.
        bool exited = false;

        try
        {
            while (true)
            {
                lock (gate)
                {
                    // Checked and cleared under gate together with loopRunning, so a request
                    // arriving after this check either sees the loop running or starts a new one.
                    if (!loadPending || disposed)
                    {
                        loopRunning = false;
                        exited = true;
                        return;
                    }

                    // Cleared before the pass, so a request arriving during the pass triggers one
                    // more pass instead of being lost.
                    loadPending = false;
                }

                await RunPassAsync().ConfigureAwait(false);
            }
        }
        finally
        {
            // exited is set only by the loop's own return; any other exit is a fault and leaves
            // loopRunning to be fixed here.
            if (!exited)
            {
                bool restart;

                lock (gate)
                {
                    restart = loadPending && !disposed;
                    loopRunning = restart;
                }

                if (restart)
                    StartLoop();
            }
        }
    }

    private async Task RunPassAsync()
    {
        if (disposal.IsCancellationRequested)
            return;

        // A watcher that failed earlier is armed again here.
        ArmWatcherIfNone();

        // Started before the lock wait, so the diagnostics cover it.
        long lockStart = Stopwatch.GetTimestamp();

        FileContent content;

        try
        {
            using var releaseLock = await FileStreamHelper
                .WaitForReadStreamAsync(files.LockFile, timings.LockRetryCount, disposal.Token)
                .ConfigureAwait(false);

            content = ReadFile(lockStart);
        }
        catch (OperationCanceledException) when (disposal.IsCancellationRequested)
        {
            return;
        }
        catch (Exception ex)
        {
            Fail(RulesLoadFailureKind.LockUnavailable, ex, PoolThread);
            return;
        }

        Complete(content, PoolThread);
    }

    // Reads the file contents, timing the lock wait and the read.
    private FileContent ReadFile(long lockStart)
    {
        long read = Stopwatch.GetTimestamp();
        // A missing file is a valid state and publishes the no-file rules rather than failing.
        bool exists = File.Exists(files.JsonFileName);
        byte[] bytes = exists ? File.ReadAllBytes(files.JsonFileName) : Array.Empty<byte>();

        return new(exists, bytes,
            Stopwatch.GetElapsedTime(lockStart, read),
            Stopwatch.GetElapsedTime(read));
    }

    private void Complete(FileContent content, string thread)
    {
        // Any completed read, even one that fails to parse, resets the lock retry backoff to its
        // first delay.
        StartRetriesOver();

        // The first publication is always built.
        var published = Volatile.Read(ref current);

        // Both the Exists flag and the origin must match; an Unavailable snapshot never counts as
        // published, so the next good read always builds.
        if (published is not null && IsPublished(content, published))
        {
            logger.LogDebug($"[TagManagerTiming] TagManager.json unchanged; rules generation {published.Generation} stays ({thread})");
            return;
        }

        long build = Stopwatch.GetTimestamp();
        RulesSnapshot next;

        try
        {
            // generation is read outside gate here; Publish stores next.Generation under gate, so
            // the counter follows the published snapshots.
            next = content.Exists
                ? RulesSnapshot.Compile(parser.Parse(content.Bytes), generation + 1, logger)
                : RulesSnapshot.NoFile(generation + 1);
        }
        catch (Exception ex)
        {
            Fail(RulesLoadFailureKind.Unreadable, ex, thread);
            return;
        }

        Publish(next, content, Stopwatch.GetElapsedTime(build), thread);
    }

    private bool IsPublished(FileContent content, RulesSnapshot published)
    {
        if (!content.Exists)
            return published.Origin == RulesOrigin.NoFile;

        return published.Origin == RulesOrigin.File
            && content.Bytes.AsSpan().SequenceEqual(lastPublishedBytes);
    }

    private void Publish(RulesSnapshot next, FileContent content, TimeSpan buildTime, string thread)
    {
        lock (gate)
        {
            // A build that finished after Dispose is dropped, so nothing is published after
            // disposal.
            if (disposed)
                return;

            generation = next.Generation;
            lastPublishedBytes = content.Bytes;
            SetCurrent(next);
        }

        try
        {
            // Outside the gate, so the handlers run without it.
            logger.LogDebug($"[TagManagerTiming] rules generation {next.Generation} published {SinceStart():F1} ms after Start: " +
                $"lock {content.LockWait.TotalMilliseconds:F1} ms, read {content.ReadTime.TotalMilliseconds:F1} ms, " +
                $"parse+compile {buildTime.TotalMilliseconds:F1} ms ({next.Origin}, container {next.ContainerVersionId}, {thread})");
        }
        finally
        {
            RaisePublished(next);
        }
    }

    private void Fail(RulesLoadFailureKind kind, Exception exception, string thread)
    {
        RulesLoadFailure failure;
        RulesSnapshot? released = null;

        lock (gate)
        {
            if (disposed)
                return;

            // failureSequence numbers each failure, starting at 1, so listeners can tell repeated
            // failures of the same kind apart.
            failure = new(kind, exception, ++failureSequence);
            Interlocked.Exchange(ref latestFailure, failure);

            // Waiters are released with the unavailable rules only while there are none published:
            // an established rule set stays in place on a failure.
            if (Volatile.Read(ref current) is null)
                released = SetUnavailable();
        }

        try
        {
            // An unavailable lock is retried after the configured delays; the log says when the
            // retries are spent.
            bool retriesSpent = kind == RulesLoadFailureKind.LockUnavailable && !TryScheduleLockRetry();

            logger.LogError($"[TagManager] reading TagManager.json failed ({kind}, failure {failure.Sequence}).", exception);

            if (released is not null)
                logger.LogDebug($"[TagManagerTiming] rules generation {released.Generation} published {SinceStart():F1} ms after Start ({released.Origin}, {thread})");

            if (retriesSpent)
                logger.LogInfo("[TagManager] the retries of the TagManager.json read are spent; it is read again when the file is next replaced.");
        }
        finally
        {
            if (released is not null)
                RaisePublished(released);

            // Published is raised before LoadFailed, so a listener sees the unavailable rules
            // before the failure that caused them.
            RaiseLoadFailed(failure);
        }
    }

    // Called under gate: publishes the unavailable rules as the next generation.
    private RulesSnapshot SetUnavailable()
    {
        var snapshot = RulesSnapshot.Unavailable(++generation);
        lastPublishedBytes = Array.Empty<byte>();
        SetCurrent(snapshot);

        return snapshot;
    }

    // An atomic store of the published snapshot.
    private void SetCurrent(RulesSnapshot next) => Interlocked.Exchange(ref current, next);

    private double SinceStart()
        => Stopwatch.GetElapsedTime(Interlocked.Read(ref startTimestamp)).TotalMilliseconds;

    // Called whenever a read completes: the lock retries start over from the first delay and a
    // waiting retry is cancelled.
    private void StartRetriesOver()
    {
        // Runs on the pool and calling threads without gate; the index and token source are not
        // synchronized.
        lockRetryIndex = 0;
        CancelLockRetry();
    }

    // Called when the lock is unavailable: schedules a reload after the next delay, or returns
    // false when the delays are spent.
    private bool TryScheduleLockRetry()
    {
        CancelLockRetry();

        if (lockRetryIndex >= timings.RetryDelays.Length)
            return false;

        // With the default delays, the first lock failure retries after 30 s, the second after 5
        // min, and the third gets no retry.
        var delay = timings.RetryDelays[lockRetryIndex++];
        // Linked to disposal, so Dispose also cancels a waiting retry.
        var retry = CancellationTokenSource.CreateLinkedTokenSource(disposal.Token);
        lockRetryCancellation = retry;

        RequestReloadAfter(delay, retry.Token);

        return true;
    }

    private void CancelLockRetry()
    {
        var pending = lockRetryCancellation;

        if (pending is null)
            return;

        lockRetryCancellation = null;
        pending.Cancel();
        pending.Dispose();
    }

    // Requests a reload once the delay passes on the configured clock, unless it is cancelled
    // first; the caller's execution context does not flow into the timer.
    private void RequestReloadAfter(TimeSpan delay, CancellationToken cancellationToken)
    {
        WithoutExecutionContext(() =>
        {
            // NotOnCanceled skips the reload when a newer read or disposal cancelled the wait;
            // ExecuteSynchronously runs RequestReload on the timer's thread.
            TaskFaults.LogFaults(timings.Clock.Delay(delay, cancellationToken)
                .ContinueWith(static (_, state) => ((TagManagerRulesSource)state!).RequestReload(), this,
                    CancellationToken.None,
                    TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled |
                    TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default), logger, RetryOperation);
        });
    }

    private void ArmWatcherIfNone()
    {
        if (Volatile.Read(ref watcher) is not null)
            return;

        FileSystemWatcher? created = null;

        try
        {
            // The downloader renames its download over TagManager.json, so the watcher listens
            // for renames in the file's folder, which is created when missing.
            Directory.CreateDirectory(directory);
            // Only FileName changes are watched, so in-place writes to the file raise nothing;
            // only renames trigger a reload.
            created = new FileSystemWatcher(directory, jsonName) { NotifyFilter = NotifyFilters.FileName };
            created.Renamed += OnRenamed;
            created.Error += OnWatcherError;

            // Published before raising is enabled, so an Error raised at once finds this watcher
            // and can clear it.
            Interlocked.Exchange(ref watcher, created);

            var raising = created;

            // Keep the caller's context off the watcher thread and its handler invocations.
            WithoutExecutionContext(() => raising.EnableRaisingEvents = true);
        }
        catch (Exception ex)
        {
            // Only the newly created watcher is discarded, and only if it is still the published
            // one.
            if (created is not null)
            {
                // Cleared only if still this one, so a watcher armed by another thread in the
                // meantime is not dropped.
                Interlocked.CompareExchange(ref watcher, null, created);
                created.Dispose();
            }

            int failures = Interlocked.Increment(ref watcherFailures);
            string retry = RetryWatching(failures);

            try { logger.LogError($"[TagManager] watching TagManager.json could not start ({failures} since its last rename); {retry}.", ex); }
            catch (Exception) { }

            return;
        }

        // A disposal that landed while the watcher was being armed could not release it then, so
        // it is released here once.
        if (disposal.IsCancellationRequested && Interlocked.CompareExchange(ref watcher, null, created) == created)
            created!.Dispose();
    }

    // A rename over the file resets the watcher failures and reloads the rules.
    private void OnRenamed(object sender, RenamedEventArgs e)
    {
        Interlocked.Exchange(ref watcherFailures, 0);
        RequestReload();
    }

    private void OnWatcherError(object sender, ErrorEventArgs e)
    {
        if (sender is not FileSystemWatcher failed)
            return;

        // Only the watcher that is still published reports its failure; any failed watcher is
        // disposed.
        if (Interlocked.CompareExchange(ref watcher, null, failed) == failed)
        {
            int failures = Interlocked.Increment(ref watcherFailures);
            string retry = RetryWatching(failures);

            logger.LogError($"[TagManager] watching TagManager.json failed ({failures} since its last rename); {retry}.", e.GetException());
        }

        failed.Dispose();
    }

    // Schedules the reload that arms the watcher again: at once after the first failure, then
    // after the retry delays, and not at all once they are spent. Returns the text for the log.
    private string RetryWatching(int failures)
    {
        // With the default delays, the first failure reloads at once, the second after 30 s, the
        // third after 5 min, and later ones not at all.
        if (failures == 1)
        {
            // A change may have been missed while no watcher ran, so the file is read once now;
            // a file that matches the published snapshot builds nothing.
            RequestReload();
            return "it is read and watched again now";
        }

        // failures is 2 or more here, so the second failure maps to the first delay.
        int retry = failures - 2;

        if (retry < timings.RetryDelays.Length)
        {
            var delay = timings.RetryDelays[retry];

            RequestReloadAfter(delay, disposal.Token);
            return $"it is read and watched again in {delay.TotalSeconds:0.###} s";
        }

        return "the retries are spent, so it is not watched until the next reload request";
    }

    // A handler that faults is logged and does not stop the source.
    private void RaisePublished(RulesSnapshot rules)
    {
        try { Published?.Invoke(this, new(rules)); } catch (Exception ex) { logger.LogError("[TagManager] a handler of a rules publication failed.", ex); }
    }

    // A handler that faults is logged and does not stop the source.
    private void RaiseLoadFailed(RulesLoadFailure failure)
    {
        try { LoadFailed?.Invoke(this, new(failure)); } catch (Exception ex) { logger.LogError("[TagManager] a handler of a rules load failure failed.", ex); }
    }

    // The raw contents of the file (or its absence) together with the two time spans the
    // diagnostics report.
    private readonly record struct FileContent(bool Exists, byte[] Bytes, TimeSpan LockWait, TimeSpan ReadTime);
}
