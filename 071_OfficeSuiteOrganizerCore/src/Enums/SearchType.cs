/*
 * Enumerates the search scopes, from the current folder up to all accounts or everywhere.
 */
namespace OfficeSuite.Organizer.Core.Enums
{
    public enum SearchType
    {
        CurrentFolder,
        CurrentFolderAndSubFolders,
        CurrentAccount,
        AllAccounts,
        Start,
        CurrentNoun,
        AllFolders,
        Title,
        Everywhere
    }
}
