namespace System.Threading.Tasks
{
    public static class IgnoreCancelExtensions
    {
        /// <summary>
        /// Ends as the task ends, except that a cancelled task counts as finished: only a fault is
        /// passed on.
        /// </summary>
        public static async Task IgnoreCancel(this Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
