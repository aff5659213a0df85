namespace Synchronizer.Storage.Enumerations
{
    /// <summary>
    /// Sync state stored for each local path.
    /// </summary>
    public enum Status
    {
        // no value set
        None = 0,

        Syncing = 1,

        // up to date with the server
        UpToDate = 2,

        // sync error
        Error = 3,

        // changed on this side since the synchronizer last wrote it
        Other = 4,

        IsSynced = UpToDate,
    }
}
