/*
 * Holds items in one list per value of an enum, and serves them from the highest enum value down,
 * first in first out within a level. Dequeue, ToArray and enumeration all walk the same dictionary
 * of lists, so they agree on order. When built thread-safe, every public member takes one shared
 * lock around its work. For reference types, null items are refused, so a null from Dequeue means
 * the queue was empty.
 */
namespace QuareFen
{
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;

    public class SimplePriorityQueue<TPriorityItem, TPriority> : IEnumerable<TPriorityItem> where TPriority : struct, Enum
    {
        /// <summary>
        /// Guards the queues dictionary and its lists; it is taken only when threadSafe is true.
        /// </summary>
        readonly object syncRoot = new object();
        /// <summary>
        /// Holds one list per enum value, created in the constructor; no key is added or removed
        /// afterwards, so only the lists change.
        /// </summary>
        Dictionary<TPriority, List<TPriorityItem>> queues = new Dictionary<TPriority, List<TPriorityItem>>();

        public SimplePriorityQueue(bool threadSafe)
        {
            // Keys are added from the highest underlying value to the lowest; for Low=0, Normal=1,
            // High=2 they go in as High, Normal, Low, and every walk over the dictionary treats
            // that order as priority order. An enum with two names for one value gives a duplicate
            // key, and Add throws.
            var values = Enumerable.Reverse((TPriority[])Enum.GetValues(typeof(TPriority)));

            foreach (var val in values)
            {
                queues.Add(val, new List<TPriorityItem>());
            }

            this.threadSafe = threadSafe;
        }

        public int Count
        {
            get
            {
                // Sums the sizes of all levels; it reads 0 when every level is empty.
                int count = 0;

                if (threadSafe)
                {
                    lock (syncRoot)
                    {
                        foreach (var queue in queues.Values)
                        {
                            count += queue.Count;
                        }
                    }
                }
                else
                {
                    foreach (var queue in queues.Values)
                    {
                        count += queue.Count;
                    }
                }

                return count;
            }
        }
        /// <summary>
        /// Set once in the constructor; every member checks it to choose between the locked and
        /// unlocked path.
        /// </summary>
        private bool threadSafe;

        public void Add(TPriorityItem item, TPriority priority)
        {
            // For a value-type item this check never throws, so default values can be stored.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Appends to the end of its level, so items of equal priority leave in the
                    // order they were added.
                    queues[priority].Add(item);
                }
            }
            else
            {
                queues[priority].Add(item);
            }
        }

        public void InsertFirst(TPriorityItem item, TPriority priority)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            // The lock is taken only when the queue was built thread-safe.
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Puts the item at the head of its level, so the next Dequeue returns it
                    // unless a higher level holds something.
                    queues[priority].Insert(0, item);
                }
            }
            else
            {
                queues[priority].Insert(0, item);
            }
        }

        public bool Remove(TPriorityItem item, TPriority priority)
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Removes only the first equal item in that level and reports whether one was
                    // found.
                    return queues[priority].Remove(item);
                }
            }

            return queues[priority].Remove(item);
        }

        /// <summary>
        /// Removes at most one matching item from each level.
        /// </summary>
        public void Remove(TPriorityItem item)
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    foreach (var queue in queues.Values)
                    {
                        queue.Remove(item);
                    }
                }
            }
            else
            {
                foreach (var queue in queues.Values)
                {
                    queue.Remove(item);
                }
            }
        }

        public TPriorityItem Dequeue()
        {
            // Stays default when every level is empty, so an empty queue is reported without
            // throwing.
            TPriorityItem item = default;

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    item = DequeueInternal();
                }
            }
            else
            {
                item = DequeueInternal();
            }

            return item;
        }

        public void ClearQueue(TPriority priority)
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    queues[priority].Clear();
                }
            }
            else
            {
                queues[priority].Clear();
            }
        }


        /// <summary>
        /// Returns the priority items along with their corresponding priority in an array.
        /// Array item number is bigger underlaying queue has highest priority.
        /// <example>
        /// ToArray()[0] has higher priority than ToArray()[1]. 
        /// </example>
        /// </summary>
        public (TPriority, TPriorityItem)[] ToArray()
        {
            // Filled level by level in the same order Dequeue serves, so the first pair is what
            // Dequeue would return next.
            List<(TPriority, TPriorityItem)> items = new List<(TPriority, TPriorityItem)>();


            if (threadSafe)
            {
                lock (syncRoot)
                {
                    foreach (var (priority, queue) in queues)
                    {
                        foreach (var item in queue)
                        {
                            items.Add((priority, item));
                        }
                    }
                }
            }
            else
            {
                foreach (var (priority, queue) in queues)
                {
                    foreach (var item in queue)
                    {
                        items.Add((priority, item));
                    }
                }
            }



            return items.ToArray();
        }

        #region IEnumerable Stuff

        public IEnumerator<TPriorityItem> GetEnumerator()
        {
            if (threadSafe)
            {
                // Because this is an iterator, the lock is held from the first MoveNext until the
                // walk ends or the enumerator is disposed. Other threads block on every member
                // meanwhile. Changing the queue from the same thread mid-walk makes the list
                // enumerator throw.
                lock (syncRoot)
                {
                    foreach (var queue in queues.Values)
                    {
                        foreach (var item in queue)
                        {
                            yield return item;
                        }
                    }
                }
            }
            else
            {
                foreach (var queue in queues.Values)
                {
                    foreach (var item in queue)
                    {
                        yield return item;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion IEnumerable Stuff

        #region Internal

        /// <summary>
        /// Callers must already hold the lock when threadSafe is true. It takes the head of the
        /// first non-empty level; RemoveAt(0) shifts the rest of that list down.
        /// </summary>
        TPriorityItem DequeueInternal()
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

            return default(TPriorityItem);
        }
        #endregion
    }
}
