using System.IO;

namespace QuareFen.Storage.SQLite.Migrations
{
    /// <summary>
    /// Reads a step's script from the stream named "ResourcesPath.FileName".
    /// </summary>
    public abstract class MigrationsScriptLoaderFromStreamBase : IMigrationsScriptLoader
    {
        public string LoadScript(Migration migration)
        {
            string resourceName = migration.ResourcesPath + "." + migration.FileName;
            using (Stream stream = GetScriptStream(resourceName) ?? throw new FileNotFoundException("No migration script " + resourceName, resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        protected abstract Stream GetScriptStream(string resourceName);
    }
}
