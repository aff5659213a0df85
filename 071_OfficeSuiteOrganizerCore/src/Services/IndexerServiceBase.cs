/*
 * Runs a two-stage background indexing pipeline for items supplied by a subclass. ActivateAsync
 * builds a fresh de-duplicating buffer and cancellation source. It then starts a producer loop,
 * which fetches items each time the wake-up signal is set and queues them, and a consumer loop,
 * which takes queued items one at a time and hands them to ProcessItem. Failures in either loop
 * are logged and the loop keeps going; only cancellation ends it. DeactivateAsync cancels both
 * loops and waits for them, and both activation methods must be called on the dispatcher's thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using QuareFen.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class IndexerServiceBase<TItem>
    {
        private readonly IDispatcher dispatcher;

        private Task serviceTask = Task.CompletedTask;
        private Task timerTask = Task.CompletedTask;
        private CancellationTokenSource? cts;
        private bool isRunning = false;

        /// <summary>
        /// Set by WakeUp; each fetch in the producer loop waits on it, so items are requested only
        /// after a WakeUp call.
        /// </summary>
        private AsyncAutoResetEvent wakeUpSignal = new AsyncAutoResetEvent();

        protected readonly ILogger logger;

        private UniqueBufferBlock<TItem>? bufferBlock;

        protected abstract Task<TItem[]> GetItemsForIndexing(CancellationToken cancellationToken);

        protected abstract Task InitialSync();

        protected abstract ulong GetId(TItem item);

        protected abstract Task ProcessItem(TItem item, CancellationToken cancellationToken);

        public IndexerServiceBase(IDispatcher dispatcher, ILogger logger)
        {
            this.dispatcher = dispatcher;
            this.logger = logger;
        }

        public void WakeUp()
        {
            wakeUpSignal.Set();
        }

        private async Task PollForItemsAsync(CancellationToken cancellationToken)
        {
            // Runs once per activation, outside the try, so an exception here ends the producer
            // task before the first fetch.
            await Task.Run(async () => await InitialSync()).ConfigureAwait(false);

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Cancellation while waiting throws OperationCanceledException, which the
                    // empty catch swallows; the while condition then ends the loop.
                    await wakeUpSignal.WaitAsync(cancellationToken).ConfigureAwait(false);
                    var items = await GetItemsForIndexing(cancellationToken).ConfigureAwait(false);

                    foreach (var item in items)
                    {
                        // Stops queueing the rest of a fetched batch as soon as deactivation is
                        // requested.
                        cancellationToken.ThrowIfCancellationRequested();
                        PostItem(item);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
        }

        protected void PostItem(TItem item)
        {
            // Throws NullReferenceException if called before ActivateAsync, since the buffer is
            // created there.
            this.bufferBlock!.Post(item);
        }

        private async Task ProcessingItemsAsync(CancellationToken cancellationToken)
        {
            try
            {
                TItem? item = default;
                // The buffer is never completed, so this loop ends only when the token is
                // cancelled and OutputAvailableAsync throws into the outer catch.
                while (await this.bufferBlock!.OutputAvailableAsync(cancellationToken).ConfigureAwait(false))
                {
                    try
                    {
                        // Receive also drops the item from the de-duplication set, so the same
                        // item can be queued again while it is being processed.
                        item = this.bufferBlock.Receive();
                        await ProcessItem(item, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public Task ActivateAsync()
        {
            this.dispatcher.VerifyAccess();
            if (!isRunning)
            {
                // A new buffer per activation discards items still queued when the previous run
                // was cancelled.
                this.bufferBlock = new UniqueBufferBlock<TItem>();

                this.cts = new CancellationTokenSource();
                var cancellationToken = this.cts.Token;

                this.timerTask = PollForItemsAsync(cancellationToken);
                this.serviceTask = ProcessingItemsAsync(cancellationToken);
                // Triggers the first fetch right after InitialSync without waiting for an outside
                // WakeUp.
                this.WakeUp();

                this.isRunning = true;
            }
            return Task.CompletedTask;
        }

        public async Task DeactivateAsync()
        {
            this.dispatcher.VerifyAccess();
            if (this.isRunning)
            {
                this.cts?.Cancel();
                try
                {
                    // Cancelling first lets both loops leave their waits. The finally disposes the
                    // token source and clears isRunning even if a task faulted, so the service can
                    // be activated again.
                    await Task.WhenAll(this.timerTask, this.serviceTask);
                }
                finally
                {
                    this.cts?.Dispose();
                    this.isRunning = false;
                }
            }
        }

        /// <summary>
        /// Pairs a BufferBlock with a HashSet of the items currently queued, using T's default
        /// equality, so posting an item that is already waiting is ignored; e.g. posting 7, 7, 9
        /// before any receive queues only 7 and 9.
        /// </summary>
        private class UniqueBufferBlock<T>
        {
            private readonly BufferBlock<T> buffer = new BufferBlock<T>();
            private readonly HashSet<T> hashSet = new HashSet<T>();
            private readonly object syncRoot = new object();

            public void Post(T value)
            {
                // This synchronization mechanism is meant to be used from
                // the main thread only, but better safe than sorry.
                lock (this.syncRoot)
                {
                    if (this.hashSet.Add(value))
                    {
                        this.buffer.Post(value);
                    }
                }
            }

            public T Receive()
            {
                lock (this.syncRoot)
                {
                    // Called only after OutputAvailableAsync has reported an item, and the
                    // consumer loop is the only reader, so an item is ready here.
                    T value = this.buffer.Receive();
                    this.hashSet.Remove(value);
                    return value;
                }
            }

            public Task<bool> OutputAvailableAsync(CancellationToken cancelToken)
            {
                return this.buffer.OutputAvailableAsync(cancelToken);
            }
        }
    }
}
