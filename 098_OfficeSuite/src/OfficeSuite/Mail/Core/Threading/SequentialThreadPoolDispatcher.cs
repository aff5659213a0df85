/*
 * Runs posted work one item at a time on the thread pool through an ActionBlock limited to one
 * degree of parallelism, and hands back a task that mirrors each item's result, failure or
 * cancellation. Construction and Cancel are checked against the owner dispatcher, and only they
 * replace the token source. Each item reads the cancellationToken field when it starts, not when
 * it is posted. So Cancel reaches the item running at that moment, while items still queued pick
 * up the replacement token and run.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace OfficeSuite.Mail.Core.Threading
{
    public class SequentialThreadPoolDispatcher : Organizer.Core.Threading.IThreadPoolDispatcher
    {
        private CancellationTokenSource cts;
        private CancellationToken cancellationToken;
        private readonly IDispatcher ownerThreadDispatcher;

        /// <summary>
        /// The block awaits the Task each delegate returns, so async items also finish before the
        /// next one starts; every wrapper catches its own exceptions, because one escaping would
        /// fault the block and stop all later posts.
        /// </summary>
        protected ActionBlock<Func<Task>> ActionBlock { get; set; } = 
            new ActionBlock<Func<Task>>(func => func(), new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = 1 });

        public SequentialThreadPoolDispatcher(IDispatcher ownerThreadDispatcher)
        {
            // Access is checked against the owner dispatcher, as in Cancel, which is the only
            // other place the token fields change.
            ownerThreadDispatcher.VerifyAccess();
            cts = new CancellationTokenSource();
            cancellationToken = cts.Token;
            this.ownerThreadDispatcher = ownerThreadDispatcher;
        }

        public void Cancel()
        {
            ownerThreadDispatcher.VerifyAccess();
            cts?.Cancel();
            cts?.Dispose();
            // The old source is cancelled and disposed, and a new one is stored so that later
            // items can run again.
            cts = new CancellationTokenSource();
            cancellationToken = cts.Token;
        }


        public Task<T> PostAsync<T>(Func<CancellationToken,T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            ActionBlock.Post(() =>
            {
                try
                {
                    // An item dequeued after its token was cancelled is completed as cancelled
                    // without calling func.
                    cancellationToken.ThrowIfCancellationRequested();
                    tcs.TrySetResult(func(cancellationToken));
                }
                catch(OperationCanceledException)
                {
                    // An OperationCanceledException thrown by func itself also ends as a cancelled
                    // task, whichever token it came from.
                    tcs.TrySetCanceled();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
                return Task.CompletedTask;
            });
            return tcs.Task;
        }

        public Task<T> PostAsync<T>(Func<CancellationToken, Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>();
            ActionBlock.Post(async () =>
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Awaiting here keeps the block busy until func's task completes.
                    var result = await func(cancellationToken);
                    tcs.TrySetResult(result);
                }
                catch (OperationCanceledException)
                {
                    tcs.TrySetCanceled();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            });
            return tcs.Task;
        }

        public Task PostAsync(Func<CancellationToken, Task> func)
        {
            var tcs = new TaskCompletionSource<Object>();
            ActionBlock.Post(async () =>
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await func(cancellationToken);
                    // The non-generic Task is backed by a TaskCompletionSource<Object> that is
                    // completed with null.
                    tcs.TrySetResult(null);
                }
                catch (OperationCanceledException)
                {
                    tcs.TrySetCanceled();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            });
            return tcs.Task;
        }

        public Task PostAsync(Action<CancellationToken> action)
        {
            var tcs = new TaskCompletionSource<bool>();
            ActionBlock.Post(() =>
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    action(cancellationToken);
                    tcs.TrySetResult(true);
                }
                catch (OperationCanceledException)
                {
                    tcs.TrySetCanceled();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
                return Task.CompletedTask;
            });
            return tcs.Task;
        }
    }
}
