namespace Synchronizer.Storage.Enumerations
{
    public enum PendingLocalReason
    {
        /// <summary>
        /// Values are explicit, so keep them unchanged once stored.
        /// </summary>
        Locked = 0,
        NotEnoughCloudSpace = 1,
        NotEnoughLocalSpaceForCopy = 2,
        TooLong = 3,
        NotSynced = 4,
        LocalFileExceedsUploadLimit = 5,
        AccessDeniedLocalFile = 6,
        AccessDeniedLocalDirectory = 7,

        // The engine's names for the reasons above: a locked item, an upload that does not fit in the
        // cloud storage, and an upload whose temporary copy does not fit on the local disk.
        CannotBeRead = Locked,
        LockedNode = Locked,
        FileWriteLocked = Locked,
        CloudSpaceExhausted = NotEnoughCloudSpace,
        NotSufficientSpaceForFile = NotEnoughCloudSpace,
        LocalSpaceForCopyMissing = NotEnoughLocalSpaceForCopy,
        NotSufficientLocalStorageSpace = NotEnoughLocalSpaceForCopy
    }
}
