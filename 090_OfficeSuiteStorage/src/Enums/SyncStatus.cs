namespace OfficeSuite.Storage.Enums
{
    /// <summary>
    /// The synchronisation state that a stored folder keeps as a number in its SyncStatus column.
    /// </summary>
    public enum SyncStatus
    {
    }
}
