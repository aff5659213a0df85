/*
 * Runs tasks one at a time by posting each to a given SynchronizationContext. QueueTask and the
 * posted callbacks share a concurrent queue. Each enqueue is paired with one post, so each queued
 * task gets one callback that can run it.
 */
namespace QuareFen
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Concurrent;

    public sealed class SynchronizationContextTaskScheduler : TaskScheduler
    {
        private readonly ConcurrentQueue<Task> tasks;
        private readonly SynchronizationContext context;

        public SynchronizationContextTaskScheduler(SynchronizationContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            tasks = new ConcurrentQueue<Task>();
        }

        /// <summary>
        /// Tells the task machinery that only one task from this scheduler runs at a time.
        /// </summary>
        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            tasks.Enqueue(task);
            // The callback takes whichever task is at the head, not necessarily the one just
            // queued. Because posts and enqueues are paired one to one, the counts still match.
            context.Post(_ =>
            {
                if (tasks.TryDequeue(out var item)) TryExecuteTask(item);
            }, null);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            => SynchronizationContext.Current == context && TryExecuteTask(task);

        protected override IEnumerable<Task> GetScheduledTasks() => tasks.ToArray();
    }
}
