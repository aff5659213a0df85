/*
 * Pairs a migration step with the version number used to select and order it.
 */
using System;

namespace OfficeSuite.Settings.Migrations
{
    public interface IMigrationDefinition
    {
        int Version { get; }

        ISettingsMigration Migration { get; }
    }
}
