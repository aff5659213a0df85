/*
 * Builds a SQLite UPDATE command for one entity that sets only its dirty properties. Build gathers
 * dirty names from BaseDbEntity.DirtyProperties into a set, writes a SET clause with one named
 * placeholder per name, and puts the entity's Id into the WHERE clause as literal text. Parameters
 * are made only for the mapping's RequiredProperties whose names are dirty, with values read
 * through each descriptor's Get. The set is an instance field that is never cleared, so names
 * build up across Build calls on the same builder.
 */
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace OfficeSuite.Storage.Translators
{
    public class UpdateCommandBuilder<TEntity>
    {
        /// <summary>
        /// The table name is wrapped in double quotes, so it is passed through as a quoted SQL
        /// identifier.
        /// </summary>
        private const string UPDATEDCOMMANDTEXTFORMAT = "UPDATE \"{0}\" SET {1} WHERE {2}";
        private readonly IEntityMapProvider mapProvider;

        /// <summary>
        /// Holds the names that Build writes; names from earlier Build calls on this instance stay
        /// in it.
        /// </summary>
        private HashSet<string> dirtyPropertyNames = new HashSet<string>();

        public UpdateCommandBuilder(IEntityMapProvider mapProvider)
        {
            this.mapProvider = mapProvider;
        }

        /// <summary>
        /// The dirty names must be collected before the command text and parameters are built,
        /// since both read the set. The command is returned with no connection, so the caller has
        /// to assign one before running it.
        /// </summary>
        public SQLiteCommand Build(TEntity entity)
        {
            var entityMapping = mapProvider.GetMapping<TEntity>();

            SetDirtyPropertyNames(entity);

            var commandText = GetCommandText(entityMapping, entity);

            var command = new SQLiteCommand(commandText);

            command.Parameters.AddRange(GetCommandParameters(entityMapping, entity));

            return command;
        }

        private void SetDirtyPropertyNames(TEntity entity)
        {
            // A name that is already in the set is not added twice, so repeats in DirtyProperties
            // produce one SET entry.
            foreach (var dirtyPropName in (entity as BaseDbEntity)?.DirtyProperties)
            {
                dirtyPropertyNames.Add(dirtyPropName);
            }
        }

        private SQLiteParameter[] GetCommandParameters(EntityMapping<TEntity> entityMapping, TEntity entity)
        {
            // Each parameter is named after the property and takes its current value from the
            // descriptor's Get delegate.
            IEnumerable<SQLiteParameter> updateCommandParameters = entityMapping.RequiredProperties.Where(pd => dirtyPropertyNames.Contains(pd.Name)).Select(pd => new SQLiteParameter(pd.Name, pd.Get(entity)));

            return updateCommandParameters.ToArray();

        }

        private string GetCommandText(EntityMapping<TEntity> mapping, TEntity entity)
        {
            // With no dirty names the SET clause becomes " Id = Id", which keeps the statement
            // valid while changing nothing. Example: dirty Title on Id 7 in table Docs gives
            // UPDATE "Docs" SET followed by the escaped Title name, " = @Title" and WHERE Id = 7.
            var setClause = dirtyPropertyNames.Count == 0 ? " Id = Id" : string.Join(",", dirtyPropertyNames.Select(dp => $" {dp.AsEscapedSQLParameterName()} = @{dp}"));
            // The Id is written into the text as a number and not as a parameter, so the entity
            // must be a BaseDbEntity.
            return string.Format(
                                        UPDATEDCOMMANDTEXTFORMAT,
                                        mapping.Table,
                                        setClause,
                                        string.Format("{0} = {1}", "Id", (entity as BaseDbEntity).Id)
                                    );
        }
    }
}
