using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Data;

namespace QuareFen.Firebase.Storage
{
    /// <summary>
    /// Opens the push registration database at the given connection string, a new connection a call;
    /// the caller disposes it.
    /// </summary>
    public class GcmDbContextFactory : IDbContextFactory<GcmDbContext>
    {
        private readonly string connectionString;

        public GcmDbContextFactory(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public GcmDbContext Create() => new GcmDbContext(connectionString);
    }
}
