/*
 * Holds pending mail tasks in one list per priority under a single lock. Dequeue returns the head
 * of the first non-empty list in the dictionary's enumeration order. Because no entry is ever
 * removed, that order follows the order the lists were added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core.Enums;

namespace OfficeSuite.Mail.Core.Tasks
{
    class MailTaskQueue
    {
        private readonly object syncRoot = new object();

        private Dictionary<ExecutionPriority, List<MailTask>> queues = new Dictionary<ExecutionPriority, List<MailTask>>();

        public MailTaskQueue()
        {
            // Enum.GetValues returns values in ascending order, so reversing adds the
            // highest-valued priority first; with values 0, 1, 2 the lists go in as 2, 1, 0 and
            // priority 2 is dequeued first.
            foreach (var executionPriority in Enum.GetValues(typeof(ExecutionPriority)).Cast<ExecutionPriority>().Reverse())
            {
                queues.Add(executionPriority, new List<MailTask>());
            }
        }

        public void Add(MailTask item)
        {
            lock (syncRoot)
            {
                // Immediate tasks go to the front of their list, so the newest Immediate task is
                // taken before older ones.
                if (item.Priority == ExecutionPriority.Immediate)
                    InsertFirst(item);
                else
                    queues[item.Priority].Add(item);
            }
        }

        public void InsertFirst(MailTask item)
        {
            lock (syncRoot)
            {
                // Add calls this while syncRoot is already held; that works because lock is
                // re-entrant on the same thread.
                queues[item.Priority].Insert(0, item);
            }
        }

        public MailTask Dequeue()
        {
            lock (syncRoot)
            {
                foreach (var queue in queues.Values)
                {
                    if (queue.Count() > 0)
                    {
                        var item = queue.First();
                        queue.RemoveAt(0);
                        return item;
                    }
                }
                // Returns null when every list is empty.
                return null;
            }
        }

        public void ClearQueue(ExecutionPriority priority)
        {
            lock (syncRoot)
            {
                var queue = queues[priority];
                queue.Clear();
            }
        }

        /// <summary>
        /// The list is chosen by the inserted task's priority; if the anchor is not in that list,
        /// for example because it was already dequeued, the task goes to the front instead.
        /// </summary>
        internal void InsertAfter(MailTask mailTaskToInsertAfter, MailTask mailTaskToInsert)
        {
            lock (syncRoot)
            {
                var queue = queues[mailTaskToInsert.Priority];
                var index = queue.IndexOf(mailTaskToInsertAfter);
                if (index >= 0)
                {
                    queue.Insert(index + 1, mailTaskToInsert);
                }
                else
                {
                    queue.Insert(0, mailTaskToInsert);
                }
            }
        }

        public int Count
        {
            get
            {
                var count = 0;
                foreach (var queue in queues.Values)
                {
                    count += queue.Count;
                }
                return count;
            }
        }
    }
}
