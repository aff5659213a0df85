/*
 * Ties the shared migration result handling of MigrationResultHandlerBase to the application store
 * by passing the logger and the application store's migration action handlers to the base
 * constructor.
 */
#nullable disable
namespace OfficeSuite.Organizer.Shell
{
    using System.Collections.Generic;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Storage;
    using OfficeSuite.Organizer.Storage.Migrations;

    internal class ApplicationMigrationResultHandler : MigrationResultHandlerBase
    {
        public ApplicationMigrationResultHandler(ILogger logger, IEnumerable<IApplicationStoreMigrationActionHandler> migrationHandlers) : base(logger, migrationHandlers) { }
    }
}
