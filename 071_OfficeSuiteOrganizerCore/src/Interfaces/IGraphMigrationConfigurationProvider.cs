/*
 * Supplies the configuration object used for the Graph migration.
 */
namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IGraphMigrationConfigurationProvider
    {
        GraphMigrationConfiguration GetGraphMigrationConfig();
    }
}
