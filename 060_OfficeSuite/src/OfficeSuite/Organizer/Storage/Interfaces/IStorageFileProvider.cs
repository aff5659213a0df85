/*
 * Resolves file names and directories for account stores and for the application store, and lists
 * the storage files for a store kind.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IStorageFileProvider
    {
        /// <summary>
        /// The schema defaults to main when it is omitted.
        /// </summary>
        string GetAccountStoreFileName(Account account, DbContextType dbContextType, string schema = "main");

        string GetApplicationStoreFileName();

        string GetFolderFullPath(Account account);

        string GetApplicationStoreDirectory();

        IEnumerable<string> GetStorageFileNames(DbContextType dbContextType);
    }
}
