using Firebase.Cloud.Messaging;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Data;

namespace QuareFen.Firebase.Storage
{
    /// <summary>
    /// The updater's push registration store: the synchroniser's GCM store, under the name the
    /// updater uses.
    /// </summary>
    public class GCMStore : SynchronizerApp.DriveNotifications.Firebase.GCMStore
    {
        public GCMStore(IDbContextFactory<GcmDbContext> dbContextFactory, IFirebaseLog logger)
            : base(dbContextFactory, logger)
        {
        }
    }
}
