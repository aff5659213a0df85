/*
 * Resolves where storage files live on disk. Each account gets a folder under the configured data
 * directory, named by a configured folder name for the local and temp accounts and by the account
 * Guid otherwise. A store file path is that folder joined with the file name DatabaseDefinitions
 * gives for the store type and schema, while the application store file sits directly in the data
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;


namespace OfficeSuite.Organizer.Storage;

class StorageFileProvider(IGlobalSettings settings) : IStorageFileProvider
{
   #region Private Methods

   /// <summary>
   /// The local check runs first, so it wins if both settings hold the same Guid; string == is
   /// case-sensitive, so a Guid that differs only in case gets its own folder.
   /// </summary>
   private string GetFolderName(Account account)
   {
      if (account.Guid == settings.LocalAccountGuid)
      {
         return settings.LocalAccountFolderName;
      }

      if (account.Guid == settings.TempAccountGuid)
      {
         return settings.TempAccountFolderName;
      }

      return account.Guid;
   }

   #endregion Private Methods

   #region IStorageFileProvider Implements

   public string GetFolderFullPath(Account account)
   {
      return Path.Combine(settings.DataDirectory, GetFolderName(account));
   }

   public string GetAccountStoreFileName(Account account, DbContextType dbContextType, string schema = SchemaDefinitions.Main)
   {
      if (!DatabaseDefinitions.Databases.TryGetValue(dbContextType, out var dbDefinition))
      {
         throw new InvalidOperationException($"No database was found for type {dbContextType}");
      }

      if (!dbDefinition.TryGetValue(schema, out var schemaFileName))
      {
         throw new InvalidOperationException($"Database {dbContextType} does not have a schema {schema}");
      }

      return Path.Combine(GetFolderFullPath(account), schemaFileName);
   }

   public string GetApplicationStoreFileName()
   {
      return Path.Combine(GetApplicationStoreDirectory(), DatabaseDefinitions.ApplicationDatabases[SchemaDefinitions.Main]);
   }

   public string GetApplicationStoreDirectory()
   {
      return settings.DataDirectory;
   }

   public IEnumerable<string> GetStorageFileNames(DbContextType dbContextType)
   {
      return DatabaseDefinitions.Databases[dbContextType].Values;
   }

   #endregion IStorageFileProvider Implements
}
