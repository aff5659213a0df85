using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace QuareFen.LocalStorage
{
    internal class SchemaMigration
    {
        /// <summary>
        /// NOTE - You must update this constant by incrementing it to reflect the current schema version, 
        ///        otherwise the data will not be upgraded.
        ///        
        /// <para>NOTE - Don't forget to add the migration script to the database and to add the embedded 
        ///        resource in the project file when incrementing this constant.</para>
        /// 
        /// <para />
        /// Steps to create a new data migration script:
        /// <list type="number">
        /// <item>
        ///   <term>Create the migration script</term>
        ///   <description>The migration script brings the database from version N to N+1.</description>
        ///   <list type="bullet">
        ///   <item>The script is read before any transactions so it's somewhat safe to also do schema changes</item>
        ///   <item>It can have multiple SQL statements (all within the same transaction)</item>
        ///   <item>No need to specify a transaction</item>
        ///   <item>Transactions following a failure are not backed up in any way (the data is assumed corrupt)</item>
        ///   <item>If a COMMIT is specified inside the script then a new transaction must be explicitly done after it</item>
        ///   <item>Must make sure that a future build don't modify/delete the file</item>
        ///   </list>
        ///   <br />
        ///   <term>Add the file to the project file</term>
        ///   <description>
        ///   <list type="bullet">
        ///   <item>Must be set with Build action set to 'Embedded Resource'</item>
        ///   <item>Must be placed in the MigrationScripts folder of the project</item>
        ///   <item>Must be registered in the migration scripts table by its target version</item>
        ///   </list>
        ///   </description>
        ///   <br />
        ///   <term>Update the CurrentSchemaVersion field</term>
        ///   <description>-</description>
        /// </item>
        /// </list>
        /// <br />
        /// <br />
        /// </summary>
        public const int CurrentShemaVersion = 1;

        /// <summary>
        /// Always returns the scripts from version 1, whatever dataFileVersion is; each script is
        /// kept as a separate step.
        /// </summary>
        public static IEnumerable<Migration> GetMigrationForMigrationToLatestVersion(long dataFileVersion)
        {
            // Migrator should run all scripts to get to latest version. StepByStep procedure is needed because
            // there are some cases where ALTER STATEMENT within same transaction gives errors
            var migrationList = new List<Migration>();
            // Every version from 1 to CurrentShemaVersion needs a key in migrationsScripts, or the
            // indexer throws.
            for (int i = 1; i <= CurrentShemaVersion; i++)
            {
                string sqlFile = migrationsScripts[i];
                // The resource name is the default namespace plus folder plus file name, so moving
                // or renaming the script breaks the lookup.
                using(StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream($"QuareFen.LocalStorage.MigrationScripts.{sqlFile}")))
                {
                    string sql = sr.ReadToEnd();
                    migrationList.Add(new Migration(i, sql));
                }
            }

            return migrationList;
        }

        static readonly Dictionary<long, string> migrationsScripts = new Dictionary<long, string>()
        {
            { 1, "Schema-Migration-v0-to-v1.sql" }
        };
    }
}
