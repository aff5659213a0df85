/*
 * Maps each store type to a table from schema name to database file name. The Main entry is the
 * file a connection opens, and any other entry is attached to that connection under its schema
 * name. File names are bare: StorageFileProvider joins them with the account folder or, for the
 * application store, with the data directory. The dictionaries are static, so every reader shares
 * the same instances.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Enums;


namespace OfficeSuite.Organizer.Storage;

public class DatabaseDefinitions
{
   #region Public Properties

   public static readonly Dictionary<string, string> CalendarDatabases = new()
   {
      { SchemaDefinitions.Main, "calendar.dat" },
   };

   public static readonly Dictionary<string, string> CalendarIndexDatabases = new()
   {
      { SchemaDefinitions.Main, "calendar_index.dat" },
   };

   public static readonly Dictionary<string, string> ContactsDatabases = new()
   {
      { SchemaDefinitions.Main, "contacts.dat" },
   };

   public static readonly Dictionary<string, string> ContactsIndexDatabases = new()
   {
      { SchemaDefinitions.Main, "contacts_index.dat" },
   };

   public static readonly Dictionary<string, string> AccountSettingsDatabases = new()
   {
      { SchemaDefinitions.Main, "account_settings.dat" },
   };

   /// <summary>
   /// This is the only store with two files: mail_data.dat opens as main, and mail_part_content.dat
   /// is attached as part_content.
   /// </summary>
   public static readonly Dictionary<string, string> MailAccountDatabases = new()
   {
      { SchemaDefinitions.PartContent, "mail_part_content.dat" },
      { SchemaDefinitions.Main, "mail_data.dat" },
   };

   public static readonly Dictionary<string, string> MailAccountIndexDatabases = new()
   {
      { SchemaDefinitions.Main, "mail_index.dat" },
   };

   public static readonly Dictionary<string, string> ApplicationDatabases = new()
   {
      { SchemaDefinitions.Main, "accounts.dat" }
   };

   /// <summary>
   /// An indexer lookup of a type missing here throws KeyNotFoundException, while
   /// GetAccountStoreFileName reports the same case as InvalidOperationException.
   /// </summary>
   public static readonly Dictionary<DbContextType, Dictionary<string, string>> Databases = new Dictionary
      <DbContextType, Dictionary<string, string>>
      {
         { DbContextType.ApplicationStore, ApplicationDatabases },
         { DbContextType.AccountSettingsStore, AccountSettingsDatabases },
         { DbContextType.MailAccountStore, MailAccountDatabases },
         { DbContextType.CalendarAccountStore, CalendarDatabases },
         { DbContextType.ContactsAccountStore, ContactsDatabases },
         { DbContextType.MailAccountIndexStore, MailAccountIndexDatabases },
         { DbContextType.CalendarAccountIndexStore, CalendarIndexDatabases },
         { DbContextType.ContactsAccountIndexStore, ContactsIndexDatabases },
      };

   #endregion Public Properties
}
