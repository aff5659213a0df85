using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// A spooler's waiting command tasks: one first-in, first-out list per priority, the highest priority first. Not
    /// synchronized: the spooler locks around it.
    /// </summary>
    internal class SpoolerTaskQueue : Imap.CommandTaskPriorityQueue
    {
        public void Add(ICommandTask commandTask) => Enqueue(commandTask);

        /// <summary>
        /// Places the task right after another one of its priority, or at the end of its list when that one no longer
        /// waits there.
        /// </summary>
        public void InsertAfter(ICommandTask commandTaskToInsertAfter, ICommandTask commandTaskToInsert)
        {
            var index = Queues.TryGetValue(commandTaskToInsert.Priority, out var queue) ? queue.IndexOf(commandTaskToInsertAfter) : -1;

            if (index < 0)
                Enqueue(commandTaskToInsert);
            else
                Insert(index + 1, commandTaskToInsert);
        }

        /// <summary>
        /// The next task, or null when none waits.
        /// </summary>
        public ICommandTask Dequeue() => TryDequeue(out var commandTask) ? commandTask : null;
    }
}
