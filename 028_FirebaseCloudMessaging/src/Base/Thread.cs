/*
 * Runs posted work on one dedicated background thread. SequencedTaskRunner wraps a TaskFactory
 * bound to SingleThreadTaskScheduler, whose thread drains a blocking queue in order. Posting after
 * disposal returns an already canceled task instead of queuing. Disposing the runner completes the
 * queue and waits for the thread to finish the queued work.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Cloud.Messaging.Base
{
    /// <summary>
    /// This class provides sequential process execution basing on a single thread. Only one task can be run at the time.
    /// Tasks which are submitted to the runner while others are still being executed are enqueued and will be executed one right 
    /// after another respectively.
    /// </summary>
    public class SequencedTaskRunner : IDisposable
    {
        private readonly SingleThreadTaskScheduler scheduler;
        private readonly TaskFactory taskFactory;

        private bool disposed;


        public SequencedTaskRunner()
        {
            scheduler = new SingleThreadTaskScheduler("Firebase Thread");

            // DenyChildAttach keeps tasks started inside an action from extending the parent
            // task's completion.
            taskFactory = new TaskFactory(
                CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskContinuationOptions.None,
                scheduler);
        }


        public Task Post(Action action)
        {
            return Post(action, CancellationToken.None);
        }

        public Task Post(Action action, CancellationToken cancellationToken)
        {
            // Checked only at post time; work already queued still runs while the scheduler is
            // disposed.
            if (disposed)
            {
                return GetCanceledTask<object>();
            }
            
            return taskFactory.StartNew(action, cancellationToken);
        }

        public Task<T> Post<T>(Func<T> action)
        {
            if (disposed)
            {
                return GetCanceledTask<T>();
            }

            return taskFactory.StartNew(action);
        }

        public Task Post(Func<Task> action)
        {
            if (disposed)
            {
                return GetCanceledTask<object>();
            }

            // Unwrap makes the returned task finish when the async delegate finishes, not at its
            // first await; awaits inside the delegate that capture the current scheduler resume on
            // this thread, so other posted work can run between them.
            return taskFactory.StartNew(action).Unwrap();
        }

        public Task<T> Post<T>(Func<Task<T>> action)
        {
            if (disposed)
            {
                return GetCanceledTask<T>();
            }

            return taskFactory.StartNew(action).Unwrap();
        }

        public Task PostDelayedTask(Action action, TimeSpan delay)
        {
            if (disposed)
            {
                return GetCanceledTask<object>();
            }

            // The wait runs on a timer, not on the worker thread, and only the action is queued
            // here once the delay ends.
            return Task.Delay(delay).ContinueWith(task => action(), scheduler);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    scheduler.Dispose();
                }

                disposed = true;
            }
        }


        private Task<T> GetCanceledTask<T>() => Task.FromCanceled<T>(new CancellationToken(true));
    }


    /// <see cref="https://msdn.microsoft.com/en-us/library/ee789351(v=vs.110).aspx#sample_5"/>
    internal class SingleThreadTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly Thread thread;
        /// <summary>
        /// Fed by QueueTask and drained by the worker thread; set to null by Dispose.
        /// </summary>
        private BlockingCollection<Task> tasks;


        public SingleThreadTaskScheduler(string threadName)
        {
            tasks = new BlockingCollection<Task>();

            thread = new Thread(() =>
            {
                // Blocks while the queue is empty and ends once CompleteAdding has been called and
                // every queued task has run.
                foreach (var task in tasks.GetConsumingEnumerable())
                {
                    TryExecuteTask(task);
                }
            });
            // A background thread does not keep the process alive.
            thread.IsBackground = true;
            thread.Name = threadName;
            thread.Start();
        }


        public override int MaximumConcurrencyLevel { get { return 1; } }

        public void Dispose()
        {
            if (tasks != null)
            {
                tasks.CompleteAdding();
                // Waits for queued work to finish, so Dispose must not be called from a task on
                // this scheduler, where Join would wait on its own thread.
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
            // Tasks are never run inline, so every task executes on the worker thread.
            return false;
        }
    }

}
