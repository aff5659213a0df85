/*
 * Two await helpers used by the translation service: one races a task against a timer and throws a
 * WebException with Timeout status if the timer wins, the other runs a callback if a token is
 * cancelled while the task is awaited.
 */
using OfficeSuite.Framework;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Translation
{
    static class AsyncExtensions
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout, ILogger logger)
        {
            Task timeoutTask = Task.Delay(timeout);

            if (await Task.WhenAny(task, timeoutTask) == timeoutTask)
            {
                task.Forget(logger);
                throw new System.Net.WebException("The operation has timed out", WebExceptionStatus.Timeout);
            }

            // The task has finished here, so GetResult returns its value or rethrows its own
            // exception directly, not wrapped in an AggregateException.
            return task.GetAwaiter().GetResult();
        }

        public static async Task<T> WithCancellationAction<T>(this Task<T> task, CancellationToken cancellationToken, Action action, bool useSynchronizationContext = true)
        {
            using (cancellationToken.Register(action, useSynchronizationContext))
                return await task;
        }
    }
}
