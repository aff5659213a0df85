using System;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Data
{
    public struct DbContextOptions
    {
        public bool SuppressEvents { get; set; }
    }
    
    /// <summary>
    /// Factory for creating contexts of the specified type.
    /// </summary>
    /// <typeparam name="T">The type of the context to be created.</typeparam>
    public class DbContextFactory<T> : IDbContextFactory<T>
    {
        protected readonly Func<DbConnectionParams, DbContextOptions, T> dbContextFactory;

        public DbContextFactory(Func<DbConnectionParams, DbContextOptions, T> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public virtual T Create(DbConnectionParams connParams, DbContextOptions dbContextOptions = default(DbContextOptions))
        {
            return dbContextFactory(connParams, dbContextOptions);
        }

        public T Create(DbContextOptions dbContextOptions)
        {
            // The default connection parameters are passed here, so the delegate decides what
            // connection to use.
            return dbContextFactory(default(DbConnectionParams), dbContextOptions);
        }

        public virtual T CreateReadOnly(DbConnectionParams connParams, DbContextOptions dbContextOptions = default(DbContextOptions))
        {
            // The given connection parameters are passed on to the delegate.
            return dbContextFactory(connParams, dbContextOptions);
        }
    }
}
