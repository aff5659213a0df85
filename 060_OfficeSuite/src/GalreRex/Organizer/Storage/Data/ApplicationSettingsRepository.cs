/*
 * Stores application settings as key-value rows in the ApplicationSetting table. Lookups and
 * deletes by Id go through Query filters and the base FirstOrDefault and Delete helpers. Writes by
 * key go through a single REPLACE statement.
 */
using System.Data;
using System.Data.SQLite;
using System.Linq;

using GalreRex.Organizer.Storage.Entities;
using GalreRex.Storage.Data;

namespace GalreRex.Organizer.Storage.Data
{
    public class ApplicationSettingsRepository : KeyValueDbEntityRepository<ApplicationSetting>
    {
        public ApplicationSettingsRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {

        }

        /// <summary>
        /// The base repository calls this whenever it needs a fresh ApplicationSetting, for example
        /// to fill in one read from a row.
        /// </summary>
        protected override ApplicationSetting CreateInstance()
        {
            return new ApplicationSetting();
        }

        /// <summary>
        /// Only the entity's Id is used to match the row, so a setting whose Id is unset matches
        /// nothing.
        /// </summary>
        public override void Delete(ApplicationSetting entity)
        {
            var query = new Query<ApplicationSetting>()
                .Where(x => x.Id == entity.Id);

            Delete(query);
        }

        public override ApplicationSetting Get(int id)
        {
            var query = new Query<ApplicationSetting>()
                .Where(m => m.Id == id);

            return FirstOrDefault(query);
        }

        /// <summary>
        /// Upserts by key in one statement. The subquery returns the existing row's Id when the key
        /// is already stored, or NULL when it is new. REPLACE then swaps out any row that conflicts
        /// on its unique columns. For example, an existing key "Theme" with Id 3 is rewritten as Id
        /// 3 with the new value.
        /// </summary>
        public override void InsertOrUpdate(System.IConvertible key, string value)
        {
            const string selectIdCommand = "(SELECT Id FROM ApplicationSetting WHERE Key = @Key)";

            var command = $@"REPLACE INTO ApplicationSetting (Id, Key, Value)
                VALUES ({selectIdCommand}, @Key, @Value);";

            var parameters = new System.Collections.Generic.List<SQLiteParameter>()
            {
                new SQLiteParameter("Key", key),
                new SQLiteParameter("Value", value),
            };

            // The command is built without a connection, so the query executor must attach one
            // before running it.
            using (var sqlCommand = new SQLiteCommand(command))
            {
                sqlCommand.Parameters.AddRange(parameters.ToArray());

                queryExecutor.ExecuteNonQuery(sqlCommand, CommandBehavior.Default);
            }
        }
    }
}
