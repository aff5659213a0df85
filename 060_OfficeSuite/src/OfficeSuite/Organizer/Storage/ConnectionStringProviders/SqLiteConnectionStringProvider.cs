/*
 * Base for the store-specific providers. It supplies SQLite defaults that subclasses extend with a
 * data source and a read-only flag.
 */
using System;
using System.Data.SQLite;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage;

namespace OfficeSuite.Organizer.Storage.ConnectionStringProviders
{
    public abstract class SQLiteConnectionStringProvider : IDbConnectionStringProvider
    {
        public abstract string GetConnectionString(DbConnectionParams connParams);

        protected SQLiteConnectionStringBuilder GetConnectionStringBuilder()
        {
            // A new builder is returned on each call, so subclass edits never leak between calls.
            // WAL journaling, foreign keys, a 1000 ms wait on locked databases and UTC-kind dates
            // apply everywhere, and pooling is off.
            return new SQLiteConnectionStringBuilder
            {
                Version = 3,
                JournalMode = SQLiteJournalModeEnum.Wal,
                Pooling = false,
                ForeignKeys = true,
                BusyTimeout = 1000,
                DateTimeKind = DateTimeKind.Utc,
            };
        }
    }
}
