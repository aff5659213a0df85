/*
 * Contract returning the graph migration configuration from the mail types.
 */
using OfficeSuite.TagManager.Mail;

namespace MiraLor.TagManager.Providers.GraphMigration;

public interface IGraphMigrationConfigProvider
{
    GraphMigrationConfiguration GetGraphMigrationConfig();
}
