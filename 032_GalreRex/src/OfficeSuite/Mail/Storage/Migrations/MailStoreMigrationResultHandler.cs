/*
 * Adds nothing of its own; it passes the logger and the migration action handlers straight to
 * MigrationResultHandlerBase.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Organizer.Storage;
namespace OfficeSuite.Mail.Storage.Migrations;

public class MailStoreMigrationResultHandler(ILogger logger, IEnumerable<IMigrationActionHandler> handlers) : MigrationResultHandlerBase(logger, handlers);
