/*
 * Passes each migration result to every injected action handler whose CanExecute accepts it.
 * Results form the outer loop and handlers the inner one, so each handler sees results in input
 * order and the handler sequence is enumerated again for every result. An exception from a handler
 * is logged, and the loop goes on with the next handler and result.
 */
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public abstract class MigrationResultHandlerBase : IMigrationResultHandler
    {
        private readonly ILogger logger;
        private readonly IEnumerable<IMigrationActionHandler> handlers;

        public MigrationResultHandlerBase(
            ILogger logger,
            IEnumerable<IMigrationActionHandler> handlers)
        {
            this.logger = logger;
            this.handlers = handlers;
        }

        public void Execute(IEnumerable<MigrationResult> migrationResults)
        {
            foreach (var migrationResult in migrationResults)
            {
                foreach (var handler in handlers)
                {
                    try
                    {
                        // CanExecute sits inside the try as well, so a throw there is logged the
                        // same way and Execute is skipped for that handler.
                        if (handler.CanExecute(migrationResult))
                        {
                            handler.Execute(migrationResult);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex);
                    }
                }
            }
        }
    }
}
