/*
 * Runs an async action until it completes, retrying only on TException and waiting a fixed 50 ms
 * between attempts.
 */
using OfficeSuite.TagManager.GarnoVia;

using System.Threading.Tasks;

namespace OfficeSuite.TagManager.RetryPolicy
{
    internal class ConstantRetryPolicy : IConstantRetryPolicy
    {
        private const int DelayInMs = 50;
        private const int RetryCount = 100;

        public async Task Retry<TException>(System.Func<Task> action) where TException : System.Exception
        {
            // Because i runs from 0 through 100 inclusive, the action gets up to 101 attempts.
            for (int i = 0; i <= RetryCount; i++)
            {
                try
                {
                    await action();
                    return;
                }
                catch (TException)
                {
                    // On the last attempt the exception is rethrown with its stack intact, and any
                    // other exception type escapes at once.
                    if (i == RetryCount) throw;
                }
                await Task.Delay(DelayInMs);
            }
        }
    }
}
