/*
 * Opens SQLite connections for a given file path, for the application store and for per-account
 * stores, taking connection strings from IDbConnectionStringProvider and folder paths from
 * IStorageFileProvider. An account store connection opens the store's Main file, then attaches
 * each other file that DatabaseDefinitions lists for that store type under its schema name, so one
 * connection sees every schema. Each public method returns the connection already open, and the
 * caller owns and disposes it.
 */
using System.Collections.Generic;
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage;


namespace OfficeSuite.Organizer.Storage;

class SQLiteConnectionProvider : IDbConnectionProvider
{
   #region Private Fields

   private readonly ILogger logger;
   private readonly IDbConnectionStringProvider connectionStringProvider;
   private readonly IStorageFileProvider storageFileProvider;

   #endregion Private Fields

   #region Constructors

   public SQLiteConnectionProvider(ILogger logger, IDbConnectionStringProvider connectionStringProvider, IStorageFileProvider storageFileProvider)
   {
      this.logger = logger;
      this.connectionStringProvider = connectionStringProvider;
      this.storageFileProvider = storageFileProvider;
   }

   #endregion Constructors

   #region Private Methods

   /// <summary>
   /// Logs each connection event as one info line made of the event type and text.
   /// </summary>
   private void SQLiteConnection_Changed(object sender, ConnectionEventArgs eventArgs)
   {
      var logger = this.logger;
      logger.LogInfo($"{eventArgs.EventType}: {eventArgs.Text}");
   }

   /// <summary>
   /// The connection is opened here, before any ATTACH runs, because executing the ATTACH command
   /// needs an open connection.
   /// </summary>
   private SQLiteConnection GetAccountStoreConnectionInternal(Account account, DbContextType dbContextType, DbConnectionParams connParams, Action<SQLiteConnectionStringBuilder> options)
   {
      var connection = new SQLiteConnection
      {
         ConnectionString = connectionStringProvider.GetAccountStoreConnectionString(account, dbContextType, connParams, options),
      };

      connection.Open();
      return connection;
   }

   /// <summary>
   /// One command is reused for every schema, and clearing its parameters on each pass keeps the
   /// previous file name and alias from being sent again. For MailAccountStore the loop body runs
   /// once and attaches mail_part_content.dat as part_content; the Main entry is skipped because it
   /// is the file already opened.
   /// </summary>
   private void AttachNonMainDatabases(SQLiteConnection connection, Account account, DbContextType dbContextType)
   {
      using var command = new SQLiteCommand("ATTACH DATABASE @filename AS @alias;", connection);
      foreach (var (schema, fileName) in DatabaseDefinitions.Databases[dbContextType])
      {
         if (schema != SchemaDefinitions.Main)
         {
            command.Parameters.Clear();
            // Attached files come from the same account folder as the main file.
            command.Parameters.AddWithValue("@filename", Path.Combine(storageFileProvider.GetFolderFullPath(account), fileName));
            command.Parameters.AddWithValue("@alias", schema);
            command.ExecuteNonQuery();
            SetPragmas(connection, schema);
         }
      }
   }

   private void SetPragmas(SQLiteConnection connection, string schemaName)
   {
   }

   private void LoadExtensions(SQLiteConnection connection)
   {
      // The SQLite that System.Data.SQLite loads has FTS5 built in.
   }

   #endregion Private Methods

   #region IAccountDbConnectionProvider Implements

   /// <summary>
   /// No extra builder options are applied and nothing is attached, so only the file at the given
   /// path is reachable on this connection.
   /// </summary>
   public DbConnection GetConnection(string path, DbConnectionParams connParams)
   {
      var connection = new SQLiteConnection
      {
         ConnectionString =  connectionStringProvider.GetConnectionString(path, connParams),
      };
      connection.Open();
      SetPragmas(connection, SchemaDefinitions.Main);
      return connection;
   }

   public DbConnection GetAccountStoreConnection(Account account, DbContextType dbContextType, DbConnectionParams connParams)
   {
      // Only account store connections store DateTime values as ticks; connections from
      // GetConnection and GetApplicationStoreConnection keep the builder's default format.
      var connection = GetAccountStoreConnectionInternal(account,
         dbContextType,
         connParams,
         options => { options.DateTimeFormat = SQLiteDateFormats.Ticks; });

      // Attaching runs before the connection is returned, so every schema is present on it.
      AttachNonMainDatabases(connection, account, dbContextType);
      // Only the three index stores get full-text search; other store types skip LoadExtensions.
      switch (dbContextType)
      {
         case DbContextType.MailAccountIndexStore:
         case DbContextType.CalendarAccountIndexStore:
         case DbContextType.ContactsAccountIndexStore:
            LoadExtensions(connection);
            break;
      }

      return connection;
   }

   /// <summary>
   /// The application store has a single Main file, so nothing is attached and the ticks date
   /// format is not set.
   /// </summary>
   public DbConnection GetApplicationStoreConnection(DbConnectionParams connParams)
   {
      var connection = new SQLiteConnection
      {
         ConnectionString = connectionStringProvider.GetApplicationStoreConnectionString(connParams)
      };

      connection.Open();
      SetPragmas(connection, SchemaDefinitions.Main);
      return connection;
   }

   #endregion IAccountDbConnectionProvider Implements

   static SQLiteConnectionProvider()
   {
   }
}
