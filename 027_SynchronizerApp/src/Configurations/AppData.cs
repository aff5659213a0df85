/*
 * Supplies file locations for the synchronizer's logs and SQLite databases, along with the shared
 * settings path and the build type. Each path property joins the synchronizer data directory to a
 * fixed file name. Every read first creates that directory if it is missing, so callers can open
 * files without preparing folders. Connection strings are built on demand from those paths by one
 * ConnectionStringBuilder with default options.
 */
using System.IO;
using MiraLor;
using QuareFen.Storage.SQLite;
using QuareFen.Storage.SQLite.Implementation;
using Synchronizer.Storage.Configuration;

namespace SynchronizerApp.Configurations
{
    public class AppData : IDbConfiguration, IAppConfig
    {
        private readonly IDbConnectionStringBuilder dbConnectionStringBuilder;

        public AppData()
        {
            // One builder serves all five connection strings.
            dbConnectionStringBuilder = new ConnectionStringBuilder();
        }

        /// <summary>
        /// Every read of a path or connection string goes through EnsureRootDirectory; for example,
        /// SyncDbConnectionString calls it through SyncDbFile.
        /// </summary>
        public string SynchronizerLogFileName => Path.Combine(EnsureRootDirectory(), "synchronizer.log");

        public string PubNubLogFileName => Path.Combine(EnsureRootDirectory(), "pubnub.log");

        public string FirebaseLogFileName => Path.Combine(EnsureRootDirectory(), "firebase.log");

        /// <summary>
        /// All the databases use the default connection options.
        /// </summary>
        public string SyncDbConnectionString => dbConnectionStringBuilder.GetConnectionString(SyncDbFile, ConnectionOptions.Default);

        public string SettingsDbConnectionString => dbConnectionStringBuilder.GetConnectionString(SettingsDbFile, ConnectionOptions.Default);

        public string GcmDBConnectionString => dbConnectionStringBuilder.GetConnectionString(GcmDbFile, ConnectionOptions.Default);

        public string CacheDbConnectionString => dbConnectionStringBuilder.GetConnectionString(CacheDbFile, ConnectionOptions.Default);

        public string RecentFilesDbConnectionString => dbConnectionStringBuilder.GetConnectionString(RecentFilesDbFile, ConnectionOptions.Default);

        public string SharedSettingsDataFile => PathConstants.SharedSettingDataFile;

        public BuildType BuildType => AppConfiguration.BuildType;

        private string SyncDbFile => Path.Combine(EnsureRootDirectory(), "sync.db");

        private string SettingsDbFile => Path.Combine(EnsureRootDirectory(), "settings.db");

        private string GcmDbFile => Path.Combine(EnsureRootDirectory(), "gcm.db");

        private string CacheDbFile => Path.Combine(EnsureRootDirectory(), "cache.db");

        private string RecentFilesDbFile => Path.Combine(EnsureRootDirectory(), "recent_files.db");

        /// <summary>
        /// Directory.CreateDirectory returns without error when the folder already exists, so
        /// calling this on every property read is fine.
        /// </summary>
        private string EnsureRootDirectory()
        {
            Directory.CreateDirectory(MiraLor.PathConstants.SynchronizerDataDirectory);
            return PathConstants.SynchronizerDataDirectory;
        }
    }
}
