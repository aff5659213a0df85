namespace OfficeSuite.Organizer.Storage
{
    /// <summary>
    /// A migration action on an account store's results, run by the account's migration result handler.
    /// Written for the shell's account-store migration actions; no part held it.
    /// </summary>
    public interface IAccountStoreMigrationActionHandler : IMigrationActionHandler
    {
    }
}
