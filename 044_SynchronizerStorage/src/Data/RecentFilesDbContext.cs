/*
 * Opens LinqToDB connections to the SQLite recent-files database. The factory reads the connection
 * string from configuration on every Create call.
 */
using LinqToDB;
using LinqToDB.Data;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Configuration;

namespace Synchronizer.Storage.Data
{
    public class RecentFilesDbContext: DataConnection
    {
        private const string DatabaseProvider = "SQLite";

        public RecentFilesDbContext(string connectionString) : base(DatabaseProvider, connectionString) { }

        /// <summary>
        /// Each access returns a queryable table of DbCloudRecentFile rows over this connection.
        /// </summary>
        public ITable<DbCloudRecentFile> RecentFile => this.GetTable<DbCloudRecentFile>();
    }

    public class RecentFilesDbContextFactory : IDbContextFactory<RecentFilesDbContext>
    {
        private readonly IDbConfiguration dbConfiguration;

        public RecentFilesDbContextFactory(IDbConfiguration dbConfiguration)
        {
            this.dbConfiguration = dbConfiguration;
        }

        /// <summary>
        /// Builds a new connection on each call, and the caller must dispose it.
        /// </summary>
        public RecentFilesDbContext Create()
        {
            return new RecentFilesDbContext(dbConfiguration.RecentFilesDbConnectionString);
        }
    }
}
