namespace QuareFen.Storage.SQLite.Migrations
{
    /// <summary>
    /// One step of a database from version From to version To, running the script FileName found
    /// under ResourcesPath, or no script when FileName is null.
    /// </summary>
    public class Migration
    {
        public Migration(int from, int to, string resourcesPath, string fileName = null, string schema = null)
        {
            From = from;
            To = to;
            ResourcesPath = resourcesPath;
            FileName = fileName;
            Schema = schema ?? "main";
        }

        public int From { get; }

        public int To { get; }

        public string ResourcesPath { get; }

        public string FileName { get; }

        public string Schema { get; }
    }
}
