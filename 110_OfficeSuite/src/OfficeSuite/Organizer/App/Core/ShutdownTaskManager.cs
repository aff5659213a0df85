/*
 * Tracks tasks that must finish before shutdown and hands out one combined task for them. Each
 * added task goes into a set under a lock and is removed when it completes, whether it succeeds or
 * fails, so the set holds only pending work. GetShutdownTaskAndFinalize closes the manager once,
 * and any later add or finalize throws InvalidOperationException.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Core
{
    internal interface IShutdownOperations
    {
        Task GetShutdownTaskAndFinalize();
    }

    internal class ShutdownTaskManager : IShutdownTaskContainer, IShutdownOperations
    {
        private readonly IDispatcher dispatcher;
        private readonly ILogger logger;
        /// <summary>
        /// Set once under syncRoot and never reset.
        /// </summary>
        private bool finalized;
        private readonly HashSet<Task> shutdownTasks = new HashSet<Task>();
        private readonly object syncRoot = new object();

        public ShutdownTaskManager(IDispatcher dispatcher, ILogger logger)
        {
            this.dispatcher = dispatcher;
            this.logger = logger;
        }
        public void AddShutdownTask(Task task)
        {
            // The returned task is passed to Forget, so a rejection after finalization shows up as
            // a faulted task there, not as an exception to this caller.
            ShutdownTaskAsync(task).Forget(logger);
        }

        private async Task ShutdownTaskAsync(Task task)
        {
            lock (syncRoot)
            {
                VerifyNotFinalized();

                shutdownTasks.Add(task);
            }

            try
            {
                await task;
            }
            finally
            {
                lock (syncRoot)
                {
                    shutdownTasks.Remove(task);
                }
            }
        }

        private void VerifyNotFinalized()
        {
            if (finalized)
            {
                throw new System.InvalidOperationException("ShutdownTask already finalized.");
            }
        }

        public Task GetShutdownTaskAndFinalize()
        {
            dispatcher.VerifyAccess();

            lock (syncRoot)
            {
                VerifyNotFinalized();

                finalized = true;

                // WhenAll takes the tasks pending now, so tasks leaving the set afterwards do not
                // change it.
                return Task.WhenAll(shutdownTasks);
            }
        }
    }
}
