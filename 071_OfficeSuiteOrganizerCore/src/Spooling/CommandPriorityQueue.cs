using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Spooling
{
    internal class CommandPriorityQueue : PriorityQueue<ICommandTask, ExecutionPriority>
    {
        protected override ExecutionPriority GetPriority(ICommandTask item) => item.Priority;

        /// <summary>
        /// Scans the queue for every priority. A match relies on the command's Equals, so the
        /// default is reference equality. An empty queue returns false.
        /// </summary>
        public bool Contains(ICommand command)
        {
            bool result = false;
            Queues.Values.ToList().ForEach(q =>
            {
                if(q.Any(x=>x.Command.Equals(command)))
                {
                    result = true;
                }
            });
            return result;
        }

        /// <summary>
        /// Puts the task in the place of a waiting one of its priority whose command is equal to its own; the task that
        /// it replaces ends as cancelled. False when none waits.
        /// </summary>
        public bool Replace(ICommandTask commandTask)
        {
            if (!Queues.TryGetValue(commandTask.Priority, out var queue))
                return false;

            var index = queue.FindIndex(x => x.Command.Equals(commandTask.Command));
            if (index < 0)
                return false;

            var replaced = queue[index];
            queue[index] = commandTask;
            replaced.TrySetCanceled();
            replaced.Dispose();
            return true;
        }
    }
}
