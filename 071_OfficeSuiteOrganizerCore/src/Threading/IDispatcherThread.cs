/*
 * Declares a thread, started and shut down asynchronously, that creates task schedulers at a given
 * priority, Normal by default.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Threading
{
    public interface IDispatcherThread
    {
        Task StartAsync();
        Task ShutdownAsync();

        Task<TaskScheduler> CreateTaskSchedulerAsync(TaskPriority taskPriority = TaskPriority.Normal);

        int ManagedThreadId { get; }
    }
}
