/*
 * Owns a worker loop that runs on an IThreadExecutionContext and calls DoWorkAsync repeatedly,
 * sleeping until WakeUp whenever DoWorkAsync reports no more work. ActivateAsync and
 * DeactivateAsync are serialized by a semaphore. Activation creates the shutdown token source,
 * starts the context and the loop, then calls OnActivatedAsync. Deactivation cancels that token,
 * waits for the loop to finish, stops the context, clears the active flag and then calls
 * OnDeactivatedAsync. Exceptions other than cancellation from a pass are logged and the loop
 * continues.
 */
using OfficeSuite.Framework;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    public abstract class SpoolWorker
    {
        protected readonly ILogger logger;
        private readonly IThreadExecutionContext executionContext;

        /// <summary>
        /// -1 ms is the infinite timeout value; SleepUntilWorkIsAvailableAsync schedules no timeout
        /// for it.
        /// </summary>
        private static TimeSpan InfiniteTimeSpan = TimeSpan.FromMilliseconds(-1);

        private CancellationTokenSource shutdownCancellationTokenSource;
        private AtomicBoolean isActive { get; } = new AtomicBoolean(false);
        protected bool IsActive => isActive;

        private Task workerLoopTask;

        /// <summary>
        /// Lets only one activation or deactivation run at a time.
        /// </summary>
        private readonly SemaphoreSlim activationLock = new SemaphoreSlim(1);

        /// <summary>
        /// WakeUp sets this event, and the sleeping loop waits on it.
        /// </summary>
        private readonly QuareFen.Threading.AsyncAutoResetEvent threadSleepEvent = new QuareFen.Threading.AsyncAutoResetEvent(false);

        public SpoolWorker(ILogger logger, IThreadExecutionContext executionContext)
        {
            this.logger = logger;
            this.executionContext = executionContext;
        }

        public async Task ActivateAsync(CancellationToken cancellationToken)
        {
            await activationLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!isActive)
                {
                    shutdownCancellationTokenSource = new CancellationTokenSource();
                    await executionContext.StartAsync(shutdownCancellationTokenSource.Token).ConfigureAwait(false);
                    // isActive is set before the loop starts: the loop's first pass may queue a
                    // command (a stateful worker's authentication), which needs the worker active.
                    isActive.SetValue(true);
                    workerLoopTask = RunWorkerLoopAsync();

                    await OnActivatedAsync(shutdownCancellationTokenSource.Token).ConfigureAwait(false);
                }
            }
            finally
            {
                activationLock.Release();
            }
        }

        public async Task DeactivateAsync(CancellationToken cancellationToken)
        {
            await activationLock.WaitAsync().ConfigureAwait(false);

            try
            {
                if (isActive)
                {
                    // Cancelling first makes the loop leave after its current pass or sleep, so
                    // the await below completes.
                    shutdownCancellationTokenSource.Cancel();

                    if (workerLoopTask != null)
                    {
                        await workerLoopTask.ConfigureAwait(false);
                        workerLoopTask = null;
                    }

                    await executionContext.StopAsync(CancellationToken.None).ConfigureAwait(false);

                    isActive.SetValue(false);

                    await OnDeactivatedAsync(CancellationToken.None).ConfigureAwait(false);
                }
            }
            finally
            {
                // Runs even when the worker was inactive; the next ActivateAsync creates a new
                // source.
                shutdownCancellationTokenSource?.Dispose();
                activationLock.Release();
            }
        }

        private Task RunWorkerLoopAsync()
        {
            // Run is handed the async method, so it returns a Task of Task; Unwrap yields the task
            // for the whole loop, which DeactivateAsync awaits.
            return executionContext.Run(WorkerLoopAsync).Unwrap();
        }

        protected async Task WorkerLoopAsync()
        {
            while (!shutdownCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // False means there is no more work, so the loop waits with no timeout until
                    // WakeUp or shutdown.
                    if (!await DoWorkAsync(shutdownCancellationTokenSource.Token))
                    {
                        await SleepUntilWorkIsAvailableAsync(InfiniteTimeSpan, shutdownCancellationTokenSource.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex);
                }

                // Yields between passes so each pass resumes asynchronously instead of continuing
                // inline.
                await Task.Yield();
            }
        }

        protected void WakeUp()
        {
            threadSleepEvent.Set();
        }

        protected virtual async Task<bool> SleepUntilWorkIsAvailableAsync(TimeSpan timeSpan, CancellationToken shutdownCancellationToken)
        {
            using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownCancellationToken))
            using (new QuareFen.Threading.Tasks.CancellationTokenTaskSource(linkedCancellationTokenSource.Token))
            {
                if (InfiniteTimeSpan != timeSpan)
                {
                    linkedCancellationTokenSource.CancelAfter(timeSpan);
                }

                try
                {
                    await threadSleepEvent.WaitAsync(linkedCancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                    //do nothing
                }

                // True only when the timeout ended the wait, not WakeUp or shutdown; with the
                // infinite value the loop passes, this never returns true.
                return linkedCancellationTokenSource.Token.IsCancellationRequested
                    && !shutdownCancellationToken.IsCancellationRequested;
            }
        }

        protected virtual Task OnActivatedAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        protected virtual Task OnDeactivatedAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        protected abstract Task<bool> DoWorkAsync(CancellationToken shutdownCancellationToken);
    }
}
