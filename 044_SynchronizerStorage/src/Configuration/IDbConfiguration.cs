/*
 * Supplies a separate connection string for each database, read by the context factories and the
 * migration provider.
 */
namespace Synchronizer.Storage.Configuration
{
    public interface IDbConfiguration
    {
        string SyncDbConnectionString { get; }

        string SettingsDbConnectionString { get; }

        string GcmDBConnectionString { get; }

        string CacheDbConnectionString { get; }

        string RecentFilesDbConnectionString { get; }
    }
}
