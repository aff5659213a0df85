using QuareFen;

namespace System.Threading.Tasks
{
    public static class ForgetExtensions
    {
        /// <summary>
        /// Lets a task run on without being awaited; its exception goes to
        /// <paramref name="errorHandler"/>, so the returned task never faults.
        /// </summary>
        public static async Task Forget(this Task task, IErrorHandler errorHandler)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                errorHandler.HandleError(ex);
            }
        }
    }
}
