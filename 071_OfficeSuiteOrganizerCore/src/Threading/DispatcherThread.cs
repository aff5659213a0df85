using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Threading
{
    /// <summary>
    /// A dedicated background thread that runs the tasks of its schedulers one at a time, the task of the highest
    /// priority first and those of one priority in the order they were queued.
    /// </summary>
    public class DispatcherThread : IDispatcherThread
    {
        private readonly string name;
        private readonly WorkQueue queue = new WorkQueue();
        private readonly TaskCompletionSource<bool> stopped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private Thread thread;
        private bool shuttingDown;

        public DispatcherThread(string name)
        {
            this.name = name;
        }

        public int ManagedThreadId { get; private set; }

        public Task StartAsync()
        {
            var started = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            thread = new Thread(() =>
            {
                ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
                started.SetResult(true);
                Run();
            })
            {
                Name = name,
                IsBackground = true
            };
            thread.Start();
            return started.Task;
        }

        /// <summary>
        /// Lets the tasks already queued run, then ends the thread.
        /// </summary>
        public Task ShutdownAsync()
        {
            lock (queue)
            {
                shuttingDown = true;
                Monitor.PulseAll(queue);
            }

            return thread == null ? Task.CompletedTask : stopped.Task;
        }

        public Task<TaskScheduler> CreateTaskSchedulerAsync(TaskPriority taskPriority = TaskPriority.Normal)
        {
            return Task.FromResult<TaskScheduler>(new PriorityTaskScheduler(this, taskPriority));
        }

        private void Run()
        {
            while (true)
            {
                WorkItem item;
                lock (queue)
                {
                    while (!queue.TryDequeue(out item))
                    {
                        if (shuttingDown)
                        {
                            stopped.SetResult(true);
                            return;
                        }

                        Monitor.Wait(queue);
                    }
                }

                item.Scheduler.Execute(item.Task);
            }
        }

        private void Enqueue(WorkItem item)
        {
            lock (queue)
            {
                if (shuttingDown && stopped.Task.IsCompleted)
                {
                    throw new ObjectDisposedException(name);
                }

                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        private sealed class WorkItem
        {
            public WorkItem(Task task, PriorityTaskScheduler scheduler)
            {
                Task = task;
                Scheduler = scheduler;
            }

            public Task Task { get; }

            public PriorityTaskScheduler Scheduler { get; }
        }

        private sealed class WorkQueue : PriorityQueue<WorkItem, TaskPriority>
        {
            protected override TaskPriority GetPriority(WorkItem item) => item.Scheduler.Priority;
        }

        private sealed class PriorityTaskScheduler : TaskScheduler
        {
            private readonly DispatcherThread owner;

            public PriorityTaskScheduler(DispatcherThread owner, TaskPriority priority)
            {
                this.owner = owner;
                Priority = priority;
            }

            public TaskPriority Priority { get; }

            public override int MaximumConcurrencyLevel => 1;

            public void Execute(Task task) => TryExecuteTask(task);

            protected override void QueueTask(Task task) => owner.Enqueue(new WorkItem(task, this));

            /// <summary>
            /// Only on the dispatcher thread itself may a task run at once instead of waiting its turn.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread.ManagedThreadId == owner.ManagedThreadId && !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (owner.queue)
                {
                    return owner.queue.Where(item => item.Scheduler == this).Select(item => item.Task).ToList();
                }
            }
        }
    }
}
