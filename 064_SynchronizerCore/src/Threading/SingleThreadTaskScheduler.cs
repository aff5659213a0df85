/*
 * Runs every queued task on one dedicated background thread, in the order the tasks were queued.
 * Tasks go into a blocking collection that the thread drains. Inlining is refused, so even a task
 * waited on elsewhere runs on that thread. Dispose stops intake, waits for the queued tasks to
 * finish and then releases the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Threading
{
    public sealed class SingleThreadTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly Thread thread;
        private BlockingCollection<Task> tasks;

        public SingleThreadTaskScheduler(string threadName)
        {
            tasks = new BlockingCollection<Task>();
            thread = new Thread(() =>
            {
                foreach (var task in tasks.GetConsumingEnumerable())
                {
                    TryExecuteTask(task);
                }
            });
            // As a background thread, it does not keep the process alive.
            thread.IsBackground = true;
            thread.Name = threadName;
            thread.Start();
        }

        public override int MaximumConcurrencyLevel => 1;

        public void Dispose()
        {
            if (tasks != null)
            {
                // Ends the consuming loop once the remaining tasks run; Join then waits for that
                // to happen.
                tasks.CompleteAdding();
                thread.Join();
                tasks.Dispose();
                tasks = null;
            }
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Returning false makes waiting callers rely on the dedicated thread, which keeps all
            // execution on that one thread.
            return false;
        }
    }
}
