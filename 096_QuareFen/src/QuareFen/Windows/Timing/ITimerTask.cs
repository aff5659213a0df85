/*
 * Describes a periodic task by its run interval, last run time, a CanExecute check, an
 * asynchronous cancelable body and a PollInterval.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Timing;

public interface ITimerTask
{
    TimeSpan GetRunInterval();
    DateTime GetLastRunDateTime();
    bool CanExecute();
    Task ExecuteAsync(CancellationToken cancellationToken);
    TimeSpan PollInterval { get; }
}
