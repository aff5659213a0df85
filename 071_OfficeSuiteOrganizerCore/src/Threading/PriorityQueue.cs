using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Threading
{
    /// <summary>
    /// One first-in, first-out list per priority; the list of the highest priority is dequeued
    /// first. Not synchronized: callers lock around it.
    /// </summary>
    public abstract class PriorityQueue<TItem, TPriority> : IEnumerable<TItem> where TItem : class
    {
        private readonly SortedDictionary<TPriority, List<TItem>> queues =
            new SortedDictionary<TPriority, List<TItem>>(Comparer<TPriority>.Create((x, y) => Comparer<TPriority>.Default.Compare(y, x)));

        protected abstract TPriority GetPriority(TItem item);

        /// <summary>
        /// The lists by priority, highest first.
        /// </summary>
        protected IReadOnlyDictionary<TPriority, List<TItem>> Queues => queues;

        public int Count => queues.Values.Sum(q => q.Count);

        public int GetCount(TPriority priority) => queues.TryGetValue(priority, out var queue) ? queue.Count : 0;

        public void Enqueue(TItem item) => GetQueue(item).Add(item);

        public void InsertFirst(TItem item) => GetQueue(item).Insert(0, item);

        /// <summary>
        /// Inserts the item at the index within the list of its own priority.
        /// </summary>
        public void Insert(int index, TItem item) => GetQueue(item).Insert(index, item);

        public TItem Peek() => queues.Values.FirstOrDefault(q => q.Count > 0)?[0];

        public bool TryDequeue(out TItem item)
        {
            var queue = queues.Values.FirstOrDefault(q => q.Count > 0);
            item = queue?[0];
            queue?.RemoveAt(0);
            return item != null;
        }

        public void Clear() => queues.Clear();

        public IEnumerator<TItem> GetEnumerator() => queues.Values.SelectMany(q => q).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private List<TItem> GetQueue(TItem item)
        {
            var priority = GetPriority(item);
            if (!queues.TryGetValue(priority, out var queue))
            {
                queues.Add(priority, queue = new List<TItem>());
            }

            return queue;
        }
    }
}
