/*
 * Attaches the per-account database files for a given context type to an existing SQLite
 * connection under configured aliases, and returns a disposable that detaches them again. The
 * schema provider supplies key/file-name pairs, the storage file provider supplies the account
 * folder, and the settings supply the alias template. The same query executor is used both for
 * ATTACH and for the later DETACH, so the returned object must be disposed while that executor's
 * connection is still usable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Organizer.Storage
{

  public class AccountStorageAttacher : IAccountStorageAttacher
  {

    private readonly IDbContextSchemaProvider schemaProvider;

    private readonly IGlobalSettings settings;

    private readonly IStorageFileProvider storageFileProvider;

    public AccountStorageAttacher(IDbContextSchemaProvider schemaProvider, IGlobalSettings settings, IStorageFileProvider storageFileProvider)
    {
      this.schemaProvider = schemaProvider;
      this.settings = settings;
      this.storageFileProvider = storageFileProvider;
    }

    /// <summary>
    /// Each schema entry becomes one ATTACH on the executor's connection; on success the caller
    /// owns the returned disposable and must dispose it to undo every attach.
    /// </summary>
    public IDisposable Attach(Account account, DbContextType dbContextType, IDbQueryExecutor dbQueryExecutor)
    {
      // Keys become alias names and values are file names relative to the account folder.
      var schemas = this.schemaProvider.GetSchemas(dbContextType);

      var attachedAliases = new List<string>();
      string folderFullPath = storageFileProvider.GetFolderFullPath(account);

      using (var attachCommand = new SQLiteCommand("ATTACH DATABASE @filename AS @alias;"))
      {
        foreach (var kvp in schemas)
        {
          // One command object is reused for every schema, so its parameters are cleared before
          // each pair is added.
          attachCommand.Parameters.Clear();
          attachCommand.Parameters.AddWithValue("@filename", Path.Combine(folderFullPath, kvp.Value));

          // The schema key fills the template's placeholder, e.g. a template "x_{0}" with key "k"
          // yields alias "x_k".
          string alias = string.Format(this.settings.AttachedDatabaseAliasTemplate, kvp.Key);
          attachCommand.Parameters.AddWithValue("@alias", alias);

          try
          {
            dbQueryExecutor.ExecuteNonQuery(attachCommand, CommandBehavior.Default);
          }
          catch
          {
            // Only aliases already in the list are detached; the one whose ATTACH just failed was
            // never added.
            this.Detach(account, dbQueryExecutor, attachedAliases);
            throw;
          }

          // The alias is recorded only after its ATTACH runs, so if an attach throws partway, the
          // aliases attached earlier are detached before the exception propagates.
          attachedAliases.Add(alias);
        }
      }

      // The closure holds the same alias list, so disposal detaches exactly the aliases attached
      // here, in attach order.
      return new DisposableAction(() => this.Detach(account, dbQueryExecutor, attachedAliases));
    }

    /// <summary>
    /// Runs one DETACH per alias, reusing a single command; an exception from any DETACH stops the
    /// loop and leaves later aliases attached.
    /// </summary>
    private void Detach(Account account, IDbQueryExecutor dbQueryExecutor, IEnumerable<string> aliases)
    {
      using (var detachCommand = new SQLiteCommand("DETACH DATABASE @alias;"))
      {
        foreach (var alias in aliases)
        {
          detachCommand.Parameters.Clear();
          detachCommand.Parameters.AddWithValue("@alias", alias);

          dbQueryExecutor.ExecuteNonQuery(detachCommand, CommandBehavior.Default);
        }
      }
    }

  }

}
