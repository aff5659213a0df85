namespace Synchronizer.Storage.Enumerations
{
    public enum PendingLocalReason
    {
        /// <summary>
        /// Values are explicit, so keep them unchanged once stored.
        /// </summary>
        Locked = 0,
        NotEnoughCloudSpace = 1,
        NotEnoughLocalSpaceForCopy = 2
    }
}
