/*
 * Immutable pairing of a target schema version number with the SQL script that reaches it.
 */
namespace QuareFen.LocalStorage
{
    internal class Migration
    {
        public Migration(long version, string sqlScript)
        {
            Version = version;
            SqlScript = sqlScript;
        }

        public long Version { get; }
        public string SqlScript { get; }
    }
}
