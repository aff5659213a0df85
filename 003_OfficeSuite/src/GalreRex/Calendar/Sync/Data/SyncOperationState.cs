namespace OfficeSuite.Calendar.Sync.Data
{
    /// <summary>
    ///     Describes the successfulness of a sync operation.
    /// </summary>
    public enum SyncOperationState
    {
        /// <summary>
        ///     The operation succeeded.
        /// </summary>
        Success,
        /// <summary>
        ///     The operation failed.
        /// </summary>
        Failure,
        /// <summary>
        ///     The operation failed due to network connectivity.
        /// </summary>
        Disconnected
    }
}
