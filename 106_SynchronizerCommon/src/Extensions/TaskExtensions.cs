using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Allows a task that execute in background to be processed after 
        /// awaiting which gave control to the caller. 
        /// </summary>
        /// <param name="task"> the task.</param>
        public static async void Forget(this Task task, ILogger logger)
        {
            try
            {
                // Resumes off the captured context so no UI thread is needed.
                await task.ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                logger?.LogWarn("Exception in forgotten task", ex);
            }
        }
    }
}
