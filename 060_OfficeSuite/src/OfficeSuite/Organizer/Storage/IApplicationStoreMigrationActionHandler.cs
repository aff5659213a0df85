namespace OfficeSuite.Organizer.Storage
{
    /// <summary>
    /// A migration action on the application store's results: the set that ApplicationMigrationResultHandler is given.
    /// Written for the shell's application-store migration actions; no part held it.
    /// </summary>
    public interface IApplicationStoreMigrationActionHandler : IMigrationActionHandler
    {
    }
}
