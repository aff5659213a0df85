using System.IO;
using QuareFen.Storage.SQLite.Migrations;

namespace QuareFen.Firebase.Storage.Migrations
{
    /// <summary>
    /// Reads the push registration database's scripts from the resources of this assembly.
    /// </summary>
    public class GcmMigrationsScriptLoader : MigrationsScriptLoaderFromStreamBase
    {
        protected override Stream GetScriptStream(string resourceName)
        {
            return GetType().Assembly.GetManifestResourceStream(resourceName);
        }
    }
}
