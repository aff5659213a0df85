namespace QuareFen.Threading
{
    using System.Collections.Generic;

    internal static class QueueExtensions
    {
        /// <summary>
        /// Removes a specified value from the queue, maintaining the order of remaining elements.
        /// </summary>
        /// <remarks>This method preserves the relative order of the remaining elements in the queue.
        /// Only the first occurrence of the specified value is removed.</remarks>
        /// <typeparam name="T">The type of elements in the queue.</typeparam>
        /// <param name="queue">The queue from which to remove the specified value.</param>
        /// <param name="valueToRemove">The value to remove from the queue.</param>
        internal static bool RemoveMidQueue<T>(this Queue<T> queue, T valueToRemove)
            where T : class
        {
            // Every element is dequeued and re-enqueued exactly once, except the first match, so
            // the others keep their order. Cost is one full pass.
            int count = queue.Count;
            int index = 0;
            bool removed = false;
            while (index < count)
            {
                index++;
                T item = queue.Dequeue();
                // With the class constraint, == compares references, not Equals.
                if (!removed && item == valueToRemove)
                {
                    removed = true;
                    continue;
                }

                queue.Enqueue(item);
            }

            // False when no element matched; the queue then ends in its original order.
            return removed;
        }
    }
}
