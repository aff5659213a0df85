/*
 * Holds the outcome of one schema upgrade: the account, store type and schema involved, the
 * version before and after, and whether it succeeded, all fixed at construction.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;


namespace OfficeSuite.Organizer.Storage;

public class MigrationResult(Account account, DbContextType databaseType, string schema, int oldVersion, int newVersion, bool isSuccessful)
{
   #region Public Properties

   public Account Account { get; } = account;
   public DbContextType DatabaseType { get; } = databaseType;
   public string Schema { get; } = schema;
   public int OldVersion { get; } = oldVersion;
   public int NewVersion { get; } = newVersion;
   public bool IsSuccessful { get; } = isSuccessful;

   #endregion Public Properties
}
