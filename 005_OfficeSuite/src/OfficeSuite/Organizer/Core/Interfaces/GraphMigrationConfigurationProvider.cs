/*
 * Adapts the obsolete IGraphMigrationConfigProvider to the IGraphMigrationConfigurationProvider
 * interface. Each call reads the source configuration and copies it into a new
 * GraphMigrationConfiguration.
 */
using MiraLor.TagManager.Providers.GraphMigration;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Core.Interfaces;

class GraphMigrationConfigurationProvider : IGraphMigrationConfigurationProvider
{
#pragma warning disable CS0618 // Type or member is obsolete
    private readonly IGraphMigrationConfigProvider graphMigrationConfigProvider;
#pragma warning restore CS0618 // Type or member is obsolete
    public GraphMigrationConfigurationProvider(
#pragma warning disable CS0618 // Type or member is obsolete
        IGraphMigrationConfigProvider graphMigrationConfigProvider
#pragma warning restore CS0618 // Type or member is obsolete
        )
    {
        this.graphMigrationConfigProvider = graphMigrationConfigProvider;
    }

    public GraphMigrationConfiguration GetGraphMigrationConfig()
    {
        var source = graphMigrationConfigProvider.GetGraphMigrationConfig();
        // Only IsEnabled is copied, so the result is a separate snapshot that later source changes
        // do not affect.
        var target = new GraphMigrationConfiguration()
        {
            IsEnabled = source.IsEnabled,
        };

        return target;
    }
}
