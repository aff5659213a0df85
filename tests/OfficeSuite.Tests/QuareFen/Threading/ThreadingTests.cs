using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using global::QuareFen;
using global::QuareFen.Threading;
using global::QuareFen.Threading.Tasks;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Threading
{
    public class ThreadingTests
    {
        private enum Priority { Low, Normal, High }

        [Fact]
        public void PriorityQueueServesTheHighestLevelFirstAndKeepsOrderWithinALevel()
        {
            var queue = new SimplePriorityQueue<string, Priority>(threadSafe: true);
            queue.Add("low", Priority.Low);
            queue.Add("high-1", Priority.High);
            queue.Add("normal", Priority.Normal);
            queue.Add("high-2", Priority.High);
            queue.InsertFirst("high-0", Priority.High);

            var served = new List<string>();
            while (queue.Count > 0)
            {
                served.Add(queue.Dequeue());
            }

            Assert.Equal(new[] { "high-0", "high-1", "high-2", "normal", "low" }, served);
        }

        [Fact]
        public void RestartingAnOperationCancelsThePreviousAndIgnoresItsEnd()
        {
            var operation = new CancelAndRestartOperation();
            var first = operation.BeginOperation();
            var second = operation.BeginOperation();

            Assert.True(first.IsCancellationRequested);
            operation.EndOperation(first);
            Assert.True(operation.Processing);
            operation.EndOperation(second);
            Assert.False(operation.Processing);
        }

        [Fact]
        public async Task AsyncEventSubscribersRunInTurnAndAFailureStopsTheRest()
        {
            var calls = new List<string>();
            AsyncEventHandler<int> handler = async (sender, value) => { await Task.Delay(20); calls.Add("first " + value); };
            handler += (sender, value) => { calls.Add("second " + value); throw new InvalidOperationException("stop"); };
            handler += (sender, value) => { calls.Add("third " + value); return Task.CompletedTask; };

            await Assert.ThrowsAsync<InvalidOperationException>(() => handler.InvokeAsync(this, 7));

            Assert.Equal(new[] { "first 7", "second 7" }, calls);
        }

        [Fact]
        public async Task OperationReportsProgressAndEndsItsProgressStream()
        {
            var completed = new TaskCompletionSource<bool>();
            var reported = new List<int>();
            IAsyncOperation<string> operation = AsyncOperationFactory.Create<string>(async (progress, token) =>
            {
                await Task.Yield();
                progress.Report(50);
                return "done";
            });
            operation.Progress.Subscribe(new Observer(reported.Add, () => completed.TrySetResult(true), e => completed.TrySetException(e)));

            Assert.Equal("done", await operation);
            Assert.True(await completed.Task);
        }

        [Fact]
        public async Task FailedOperationPassesItsOwnExceptionToTheProgressStream()
        {
            var failed = new TaskCompletionSource<Exception>();
            var operation = AsyncOperationFactory.Create<int>((progress, token) => Task.FromException<int>(new TimeoutException()));
            operation.Progress.Subscribe(new Observer(_ => { }, () => { }, e => failed.TrySetResult(e)));

            await Assert.ThrowsAsync<TimeoutException>(() => operation.AsTask());
            Assert.IsType<TimeoutException>(await failed.Task);
        }

        [Fact]
        public async Task CancellationTokenTaskEndsWhenTheTokenIsCancelled()
        {
            using var source = new CancellationTokenSource();
            using var tokenTask = new CancellationTokenTaskSource(source.Token);
            Assert.False(tokenTask.Task.IsCompleted);

            source.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => tokenTask.Task);
        }

        private sealed class Observer : IObserver<int>
        {
            private readonly Action<int> next;
            private readonly Action completed;
            private readonly Action<Exception> error;

            public Observer(Action<int> next, Action completed, Action<Exception> error)
            {
                this.next = next;
                this.completed = completed;
                this.error = error;
            }

            public void OnNext(int value) => next(value);

            public void OnCompleted() => completed();

            public void OnError(Exception exception) => error(exception);
        }
    }
}
