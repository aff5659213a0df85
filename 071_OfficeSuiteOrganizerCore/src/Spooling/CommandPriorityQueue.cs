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
    }
}
