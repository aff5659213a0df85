/*
 * Stores per-account key/value settings in the AccountSetting table on top of a generic key/value
 * repository base. Lookups and deletes build a Query filtered by Id and pass it to the base class
 * helpers. Writes skip that layer and send raw SQL through the injected query executor.
 */
namespace GalreRex.Organizer.Storage.Data
{
    using GalreRex.Organizer.Storage.Entities;
    using GalreRex.Storage.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;

    public class AccountSettingsRepository : KeyValueDbEntityRepository<AccountSetting>
    {
        public AccountSettingsRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {
        }

        /// <summary>
        /// The base class calls this whenever it needs an empty entity to fill from a row.
        /// </summary>
        protected override AccountSetting CreateInstance()
        {
            return new AccountSetting();
        }

        public override void Delete(AccountSetting entity)
        {
            var query = new Query<AccountSetting>().Where(x => x.Id == entity.Id);
            Delete(query);
        }

        public override AccountSetting Get(int id)
        {
            var query = new Query<AccountSetting>().Where(m => m.Id == id);
            return FirstOrDefault(query);
        }

        /// <summary>
        /// One statement covers both insert and update, so a key is written without first reading
        /// it back.
        /// </summary>
        public override void InsertOrUpdate(IConvertible key, string value)
        {
            // The subquery finds the Id of the row that already holds this key. When no row
            // matches, it yields NULL.
            var idQuery = "(SELECT Id FROM AccountSetting WHERE Key = @Key)";
            // REPLACE deletes any row whose Id conflicts and inserts the new one. Reusing the
            // existing Id overwrites that setting in place, so duplicate rows for one key are not
            // created.
            string sql = @$"REPLACE INTO AccountSetting (Id, Key, Value)
                VALUES ({idQuery}, @Key, @Value);";

            var parameters = new List<SQLiteParameter>()
            {
                new SQLiteParameter("Key", key),
                new SQLiteParameter("Value", value),
            };

            using (SQLiteCommand command = new SQLiteCommand(sql))
            {
                command.Parameters.AddRange(parameters.ToArray());
                queryExecutor.ExecuteNonQuery(command, CommandBehavior.Default);
            }
        }
    }
}
