// Polyfill: the timed wait of Task in newer .NET, which .NET Framework 4.8 lacks.
namespace System.Threading.Tasks
{
    internal static class TaskPolyfills
    {
        /// <summary>
        /// Ends as the task ends, or with a TimeoutException once the timeout has passed first.
        /// </summary>
        public static async Task WaitAsync(this Task task, TimeSpan timeout)
        {
            using (var delayCancellation = new CancellationTokenSource())
            {
                Task finished = await Task.WhenAny(task, Task.Delay(timeout, delayCancellation.Token)).ConfigureAwait(false);
                if (finished != task)
                {
                    throw new TimeoutException();
                }

                delayCancellation.Cancel();
                await task.ConfigureAwait(false);
            }
        }
    }
}
