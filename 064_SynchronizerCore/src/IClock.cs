/*
 * Contract for a disposable timer. It has an alarm callback taking an int and a retry predicate
 * taking an exception, and it starts from due time, period and maximum delay given as ints or time
 * spans.
 */
using System;
using System.Threading.Tasks;

namespace Synchronizer.Core
{
    public interface IClock : IDisposable
    {
        Func<int, Task> OnAlarm { get; set; }

        Func<Exception, bool> ShouldRetry { get; set; }

        void Start(int dueTime, int period, int maxDelay);

        void Start(TimeSpan dueTime, TimeSpan period, TimeSpan maxDelay);

        void Stop();
    }
}
