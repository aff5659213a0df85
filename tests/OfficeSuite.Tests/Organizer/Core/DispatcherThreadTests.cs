using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Core
{
    /// <summary>
    /// The spoolers' dedicated threads: a spooler context thread runs its work on the dispatcher thread that its factory
    /// makes, one task at a time, the higher priority first.
    /// </summary>
    public class DispatcherThreadTests
    {
        [Fact]
        public async Task SpoolerContextThread_RunsItsWorkAndItsContinuationsOnTheDispatcherThread()
        {
            DispatcherThread made = null;
            var spoolerThread = new SpoolerContextThread("ann", new TestLogger(), name => made = new DispatcherThread(name));
            await spoolerThread.StartAsync();

            var threadIds = await spoolerThread.InvokeAsync(async () =>
            {
                var before = Thread.CurrentThread.ManagedThreadId;
                await Task.Delay(10);
                return (before, after: Thread.CurrentThread.ManagedThreadId);
            });

            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, made.ManagedThreadId);
            Assert.Equal((made.ManagedThreadId, made.ManagedThreadId), threadIds);
            await spoolerThread.StopAsync();
        }

        [Fact]
        public async Task Tasks_RunOneAtATimeTheHigherPriorityFirstAndShutdownLetsTheQueuedOnesFinish()
        {
            var thread = new DispatcherThread("worker");
            await thread.StartAsync();
            var normal = new TaskFactory(await thread.CreateTaskSchedulerAsync(TaskPriority.Normal));
            var high = new TaskFactory(await thread.CreateTaskSchedulerAsync(TaskPriority.High));
            var order = new List<string>();
            var release = new ManualResetEventSlim();

            var blocker = normal.StartNew(() => release.Wait());
            var tasks = new[]
            {
                normal.StartNew(() => order.Add("normal 1")),
                normal.StartNew(() => order.Add("normal 2")),
                high.StartNew(() => order.Add("high")),
            };
            release.Set();
            await thread.ShutdownAsync();

            Assert.All(tasks, t => Assert.True(t.IsCompleted));
            Assert.Equal(new[] { "high", "normal 1", "normal 2" }, order);
        }
    }
}
