namespace Synchronizer.Common
{
    /// <summary>
    /// Defines the possible types of changes that can occur on the cloud.
    /// </summary>
    public enum CloudChangeType
    {
        /// <summary>
        /// State of a cloud item since the last check.
        /// </summary>
        NotChanged,
        Changed,
        Deleted
    }
}
