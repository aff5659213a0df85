/*
 * Builds SQLite connection strings that all start from one base: version 3, no pooling, foreign
 * keys enforced, WAL journaling, UTC DateTime kind and a busy timeout of int.MaxValue. Each method
 * sets the data source, and turns on read-only only when connParams is non-null and its ReadOnly
 * is true. Where a callback is given, it adjusts the builder last, and the method then returns the
 * serialized string.
 */
using System;
using System.Data.SQLite;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage;


namespace OfficeSuite.Organizer.Storage;

public class SQLiteConnectionStringProvider(IStorageFileProvider storageFileProvider) : IDbConnectionStringProvider
{
   #region Protected Methods

   /// <summary>
   /// A new builder on each call keeps one caller's callback changes out of the next string.
   /// BusyTimeout is in milliseconds, so int.MaxValue lets a locked database wait about 24.8 days
   /// before failing.
   /// </summary>
   protected SQLiteConnectionStringBuilder GetConnectionStringBuilder()
   {
      return new SQLiteConnectionStringBuilder
      {
         Version = 3,
         Pooling = false,
         ForeignKeys = true,
         JournalMode = SQLiteJournalModeEnum.Wal,
         BusyTimeout = int.MaxValue,
         DateTimeKind = DateTimeKind.Utc,
      };
   }

   #endregion Protected Methods

   #region IAccountStorageConnectionStringProvider Implements

   public string GetConnectionString(string path, DbConnectionParams connParams, Action<SQLiteConnectionStringBuilder> options)
   {
      var connStrBuilder = GetConnectionStringBuilder();
      connStrBuilder.DataSource = path;
      connStrBuilder.ReadOnly = connParams?.ReadOnly == true;
      // The callback runs after DataSource and ReadOnly are set, so it can override either; a null
      // callback throws NullReferenceException.
      options.Invoke(connStrBuilder);
      return connStrBuilder.ToString();
   }

   public string GetConnectionString(string path, DbConnectionParams connParams)
   {
      return GetConnectionString(path, connParams, _ => { });
   }

   public string GetApplicationStoreConnectionString(DbConnectionParams connParams)
   {
      var connStrBuilder = GetConnectionStringBuilder();
      connStrBuilder.DataSource = storageFileProvider.GetApplicationStoreFileName();
      connStrBuilder.ReadOnly = connParams?.ReadOnly == true;
      return connStrBuilder.ToString();
   }

   public string GetAccountStoreConnectionString(Account account, DbContextType accountStore, DbConnectionParams connParams, Action<SQLiteConnectionStringBuilder> options)
   {
      var connStrBuilder = GetConnectionStringBuilder();
      // Uses the Main schema file; a store type with no entry makes the file provider throw
      // InvalidOperationException.
      connStrBuilder.DataSource = storageFileProvider.GetAccountStoreFileName(account, accountStore);
      connStrBuilder.ReadOnly = connParams?.ReadOnly == true;
      options.Invoke(connStrBuilder);
      return connStrBuilder.ToString();
   }

   public string GetAccountStoreConnectionString(Account account, DbContextType accountStore, DbConnectionParams connParams)
   {
      return GetAccountStoreConnectionString(account, accountStore, connParams, _ => { });
   }

   /// <summary>
   /// Gives the same string as GetAccountStoreConnectionString for MailAccountIndexStore, without
   /// the callback step.
   /// </summary>
   public string GetMailAccountIndexStoreConnectionString(Account account, DbConnectionParams connParams)
   {
      var connStrBuilder = GetConnectionStringBuilder();
      connStrBuilder.DataSource = storageFileProvider.GetAccountStoreFileName(account, DbContextType.MailAccountIndexStore);
      connStrBuilder.ReadOnly = connParams?.ReadOnly == true;
      return connStrBuilder.ToString();
   }

   #endregion IAccountStorageConnectionStringProvider Implements
}
