/*
 * Produces an INSERT command for one entity type from its mapping's non-Id properties. The command
 * also selects last_insert_rowid() so that running it returns the new row's id.
 */
using System.Linq;
using System.Data.SQLite;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Storage.Translators
{
    public class InsertCommandBuilder<TEntity>
    {
        private const string INSERTCOMMANDTEXTFORMAT = "INSERT INTO \"{0}\" ({1}) VALUES({2}); SELECT last_insert_rowid();";

        private EntityMapping<TEntity> mapping;
        /// <summary>
        /// A single command is created on the first Build and then reused. Each call replaces its
        /// parameters, so a caller must finish with one entity's command before building the next.
        /// </summary>
        private SQLiteCommand command;
  
        public InsertCommandBuilder(IEntityMapProvider mapProvider)
        {
            this.mapping = mapProvider.GetMapping<TEntity>();
        }

        public SQLiteCommand Build(TEntity entity)
        {
            if (command == null)
            {
                command = new SQLiteCommand(this.GetCommandText());
            }
            
            command.Parameters.Clear();
            command.Parameters.AddRange(this.GetCommandParameters(entity));

            return command;
        }
        
        private SQLiteParameter[] GetCommandParameters(TEntity entity)
        {
            // Values are read from the entity in the same property order used for the column list
            // and placeholders.
            return mapping.NonIdProperties.Select(pd => new SQLiteParameter(pd.Name, pd.Get(entity))).ToArray();
        }

        private string GetCommandText()
        {
            var names = mapping.NonIdProperties.Select(pd => pd.Name);
            // Columns are written as single-quoted names, and each value placeholder is "@" plus
            // the property name.
            var namesListText = names.Select(name => "'" + name + "'");
            var namedPlaceholders = names.Select(name => "@" + name);
            
            var result = string.Format(INSERTCOMMANDTEXTFORMAT, mapping.Table, string.Join(",", namesListText), string.Join(",", namedPlaceholders)); 
            return result;
        }
    }
}
