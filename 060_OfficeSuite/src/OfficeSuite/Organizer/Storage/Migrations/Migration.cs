/*
 * Describes one migration step: a source and target version for a schema plus names of embedded
 * SQL scripts, which GetSqlScript loads and concatenates.
 */
using OfficeSuite.Organizer.Storage.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace OfficeSuite.Organizer.Storage.Migrations
{
    public abstract class Migration
    {
        /// <summary>
        /// Set by each subclass constructor; if left unset it keeps the enum default,
        /// ApplicationStore.
        /// </summary>
        protected DbContextType contextType;

        private int sourceVersion;
        private int targetVersion;
        private string schema;
        private IEnumerable<string> fileNames;

        public Migration(int sourceVersion, int targetVersion, string schema, IEnumerable<string> fileNames)
        {
            // Steps must move strictly upward from a non-negative version: 0 to 1 and 3 to 5 pass,
            // while 2 to 2 and -1 to 1 throw.
            if (sourceVersion < 0 || targetVersion <= 0 || sourceVersion >= targetVersion)
            {
                throw new ArgumentException($"Invalid 'sourceVersion' or 'targetVersion' arguments.");
            }

            this.sourceVersion = sourceVersion;
            this.targetVersion = targetVersion;
            this.schema = schema;
            // Null file names become an empty collection, which yields an empty script.
            this.fileNames = fileNames ?? [];
        }

        public DbContextType ContextType { get => contextType; }

        public string Schema { get => schema; }

        public int SourceVersion { get => sourceVersion; }

        public int TargetVersion { get => targetVersion; }

        public string GetSqlScript()
        {
            var sb = new StringBuilder();
            var assembly = Assembly.GetExecutingAssembly();

            foreach (var fileName in fileNames)
            {
                // Each name is resolved as an embedded resource under this namespace prefix, and a
                // missing one throws ArgumentException; the scripts that are found are appended
                // back to back with nothing between them.
                var resourcePath = "OfficeSuite.Organizer.Storage.Migrations.Data." + fileName;

                using var stream = assembly.GetManifestResourceStream(resourcePath);
                if (stream == null)
                {
                    throw new ArgumentException($"The resource cannot be found: '{resourcePath}'.");
                }

                using var reader = new StreamReader(stream);
                sb.Append(reader.ReadToEnd());
            }

            return sb.ToString();
        }
    }
}
