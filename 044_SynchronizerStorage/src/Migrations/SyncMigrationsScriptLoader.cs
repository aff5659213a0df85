/*
 * Loads migration scripts from resources embedded in the assembly of this loader's runtime type;
 * an unknown resource name yields a null stream.
 */
using QuareFen.Storage.SQLite.Migrations;
using System.IO;
using System.Reflection;

namespace Synchronizer.Storage.Migrations
{
    public class SyncMigrationsScriptLoader : MigrationsScriptLoaderFromStreamBase
    {
        protected override Stream GetScriptStream(string resourceName)
        {
            Assembly executingAssembly = Assembly.GetAssembly(this.GetType());

            return executingAssembly.GetManifestResourceStream(resourceName);
        }
    }
}
