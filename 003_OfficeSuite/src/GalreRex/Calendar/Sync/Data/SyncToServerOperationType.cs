namespace OfficeSuite.Calendar.Sync.Data
{
    /// <summary>
    ///     Describes the type of update done to a remote collection of <see cref="ICSResource" />.
    /// </summary>
    public enum SyncToServerOperationType
    {
        /// <summary>
        ///     A resource has been created.
        /// </summary>
        Create,
        /// <summary>
        ///     A resource has been updated.
        /// </summary>
        Update,
        /// <summary>
        ///     A resource has been deleted.
        /// </summary>
        Delete
    }
}
