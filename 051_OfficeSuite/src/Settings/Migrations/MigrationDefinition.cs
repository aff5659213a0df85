/*
 * Pairs a version number with a migration of type T; T is built by its parameterless constructor
 * on first access to Migration and the same instance is reused afterwards.
 */
using System;

namespace OfficeSuite.Settings.Migrations
{
    public class MigrationDefinition<T> : IMigrationDefinition where T : ISettingsMigration, new()
    {
        private readonly Lazy<T> migrationLazy;

        public MigrationDefinition(int version)
        {
            migrationLazy = new Lazy<T>(() => new T());
            Version = version;
        }

        public int Version { get; }

        public ISettingsMigration Migration => migrationLazy.Value;
    }
}
