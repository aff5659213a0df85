using OfficeSuite.Organizer.Core.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Sync.Priority
{
  /// <summary>
  /// A generic interface of a priority queue in which the larger value of the priorities represents a higher priority
  /// e.g. priority 2 is higher than priority 1 and the queue will dequeue task from the queue with priority 2.
  /// The queue stores task for each priority and priority is defined in <see cref="ExecutionPriority"/>.
  /// </summary>
  /// <typeparam name="TPriorityItem">A class which impelents the <see cref="IPriorityItem"/> interface.</typeparam>
  public class ConcurrentPriorityQueue<TPriorityItem> : IPriorityQueue<TPriorityItem> where TPriorityItem : class, IPriorityItem
  {
    /// <summary>
    /// One list per ExecutionPriority value. Entries are never removed, so Dequeue, Count and
    /// ToArray walk the lists in the order the constructor adds them.
    /// </summary>
    private Dictionary<ExecutionPriority, List<TPriorityItem>> queues = new Dictionary<ExecutionPriority, List<TPriorityItem>>();
    
    private readonly object syncRoot = new object();

    public ConcurrentPriorityQueue()
    {
      // Enum.GetValues sorts by value, and Reverse adds the largest value first. Dequeue therefore
      // drains larger enum values before smaller ones.
      var values = Enum.GetValues(typeof(ExecutionPriority)).Cast<ExecutionPriority>().Reverse();
      foreach (ExecutionPriority priority in values)
      {
        this.queues.Add(priority, new List<TPriorityItem>());
      }
    }

    public void Add(TPriorityItem item)
    {
      if (item == null)
      {
        throw new ArgumentNullException(nameof(item));
      }

      // Monitor locks are re-entrant, so InsertFirst can take syncRoot again while Add holds it.
      lock (syncRoot)
      {
        // Immediate items always go to the front. The most recently added Immediate item is
        // dequeued before older ones.
        if (item.Priority == ExecutionPriority.Immediate)
        {
          this.InsertFirst(item);
          return;
        }

        // Other priorities are first-in, first-out. A value not defined in ExecutionPriority
        // throws KeyNotFoundException.
        this.queues[item.Priority].Add(item);
      }
    }

    public void InsertFirst(TPriorityItem item)
    {
      if (item == null)
      {
        throw new ArgumentNullException(nameof(item));
      }

      lock (syncRoot)
      {
        var queueForPriority = this.queues[item.Priority];
        queueForPriority.Insert(0, item);
      }
    }

    /// <summary>
    /// Removes and returns the task from the queue with the highest priority. The high priority is defined by the
    /// smallest numeric value of the task priority.
    /// </summary>
    /// <returns>
    /// The task with the highest priority or <c>null</c> if the queue is empty.
    /// </returns>
    public TPriorityItem Dequeue()
    {
      lock (syncRoot)
      {
        // Returns the head of the first non-empty list, or null when every list is empty.
        foreach (var queue in this.queues.Values)
        {
          if (queue.Count > 0)
          {
            var result = queue.FirstOrDefault();
            queue.RemoveAt(0);
            return result;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Items are dropped without being completed or cancelled.
    /// </summary>
    public void ClearQueue(ExecutionPriority priority)
    {
      lock (syncRoot)
      {
        this.queues[priority].Clear();
      }
    }

    /// <summary>
    /// Prepends the specified task to the list in the queue defined by the task priority.
    /// When the priority is different from the specified by the parameter, the task will be set as the first in the queue.
    /// Otherwise, the task will be set as the second in the queue.
    /// </summary>
    /// <param name="item">The command task.</param>
    /// <param name="priority">The priority.</param>
    public void PrependDeprioritized(TPriorityItem item, ExecutionPriority priority)
    {
      if (item == null)
      {
        throw new ArgumentNullException(nameof(item));
      }

      lock (syncRoot)
      {
        // The list is chosen by the item's own priority. The parameter only decides the insert
        // index.
        var queueForPriority = this.queues[item.Priority];

        // insert at 1 (second task) so the first task will remain the same and swap its ProgressCallback properly
        // otherwise, the active side progress will not be notified for the proccessed full size of the task when the
        // other task is deactivated and runs last
        // Math.Min() is needed because the list maybe empty.
        int insertIndex = item.Priority == priority ? Math.Min(1, queueForPriority.Count) : 0;
        // Example: list [A, B] with a matching priority gives [A, item, B]. An empty list gives
        // [item]. A differing priority gives [item, A, B].
        queueForPriority.Insert(insertIndex, item);
      }
    }

    /// <summary>
    /// Returns the number of tasks in the queue.
    /// </summary>
    public int Count
    {
      get
      {
        // The sum is a snapshot taken under the lock. It can be stale as soon as the lock is
        // released.
        int result = 0;
        lock (syncRoot)
        {
          foreach (var queue in this.queues.Values)
          {
            result += queue.Count;
          }
        }

        return result;
      }
    }

    /// <summary>
    /// Gets a copy of the tasks in the queue.
    /// </summary>
    /// <returns>The array of tasks.</returns>
    public TPriorityItem[] ToArray()
    {
      // The order matches what repeated Dequeue calls would return at this moment.
      var result = new List<TPriorityItem>();
      lock (syncRoot)
      {
        foreach (var queue in this.queues.Values)
        {
          foreach (var item in queue)
          {
            result.Add(item);
          }
        }
      }

      return result.ToArray();
    }
  }
}
