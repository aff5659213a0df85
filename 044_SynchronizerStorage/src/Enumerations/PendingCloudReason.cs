namespace Synchronizer.Storage.Enumerations
{
    public enum PendingCloudReason
    {
        /// <summary>
        /// Values are explicit, so keep them unchanged once stored.
        /// </summary>
        LocalPathNotAccessible = 0,
        NotEnoughLocalSpace = 1,
        RemoteFileError = 2,
        Download = 3,

        // The engine's names for the reasons above: a local path that is locked or cannot be reached,
        // and a download that does not fit on the local disk.
        NotAccessible = LocalPathNotAccessible,
        NotAccessibleLocalPath = LocalPathNotAccessible,
        LockedNode = LocalPathNotAccessible,
        FileInUse = LocalPathNotAccessible,
        NotEnoughSpace = NotEnoughLocalSpace,
        NotSufficientLocalStorageSpace = NotEnoughLocalSpace,
    }
}
