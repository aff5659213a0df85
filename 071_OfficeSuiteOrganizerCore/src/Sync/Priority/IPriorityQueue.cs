using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Sync.Priority
{
    /// <summary>
    /// Queue ordered by item priority.
    /// </summary>
    public interface IPriorityQueue<TPriorityItem> where TPriorityItem : IPriorityItem
    {
        void Add(TPriorityItem item);
        /// <summary>
        /// InsertFirst puts the item ahead of everything, regardless of priority.
        /// </summary>
        void InsertFirst(TPriorityItem item);
        TPriorityItem Dequeue();
        /// <summary>
        /// Removes queued items of the given priority.
        /// </summary>
        void ClearQueue(ExecutionPriority priority);

        /// <summary>
        /// Prepend an element to the beginning of a queue containing a deprioritized elements
        /// </summary>
        /// <param name="item">Item to insert</param>
        /// <param name="priority">Item priority, used to determine deprioritized elements</param>
        void PrependDeprioritized(TPriorityItem item, ExecutionPriority priority);

        int Count { get; }
    }
}
