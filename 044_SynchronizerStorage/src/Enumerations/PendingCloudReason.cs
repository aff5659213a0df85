namespace Synchronizer.Storage.Enumerations
{
    public enum PendingCloudReason
    {
        /// <summary>
        /// Values are explicit, so keep them unchanged once stored.
        /// </summary>
        LocalPathNotAccessible = 0,
        NotEnoughLocalSpace = 1,
    }
}
