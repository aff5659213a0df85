using System.Data.SQLite;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage;


namespace OfficeSuite.Organizer.Storage;

class StorageVersioningProvider : IStorageVersioningProvider
{
   #region Private Fields

   private readonly IStorageFileProvider storageFileProvider;
   private readonly IDbConnectionProvider connectionProvider;

   #endregion Private Fields

   #region Public Constructors

   public StorageVersioningProvider(IStorageFileProvider storageFileProvider, IDbConnectionProvider connectionProvider)
   {
      this.storageFileProvider = storageFileProvider;
      this.connectionProvider = connectionProvider;
   }

   #endregion Public Constructors

   #region Private Methods

   private int GetDatabaseVersion(string path)
   {
      var version = 0;
      using var conn = connectionProvider.GetConnection(path, default) as SQLiteConnection;

      try
      {
         using var command = new SQLiteCommand("PRAGMA user_version;", conn);
         version = (int)(long)command.ExecuteScalar();
      }
      finally
      {
         conn.Close();
      }

      return version;
   }

   #endregion Private Methods

   #region IStorageVersioningProvider Implements

   public int GetAccountStoreVersion(Account account, DbContextType dbContextType, string schema)
   {
      // The schema picks the file, so PartContent on the mail store reads mail_part_content.dat
      // directly rather than through an attach.
      var path = storageFileProvider.GetAccountStoreFileName(account, dbContextType, schema);

      return GetDatabaseVersion(path);
   }

   public int GetApplicationStoreVersion()
   {
      var path = storageFileProvider.GetApplicationStoreFileName();
      return GetDatabaseVersion(path);
   }

   #endregion IStorageVersioningProvider Implements
}
