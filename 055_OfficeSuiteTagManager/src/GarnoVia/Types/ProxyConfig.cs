/*
 * Immutable pair of a JSON file name and a lock file path, both stored exactly as passed.
 */
namespace OfficeSuite.TagManager.GarnoVia.Types
{
    public class ProxyConfig
    {
        public ProxyConfig(string jsonFileName, string lockFile)
        {
            JsonFileName = jsonFileName;
            LockFile = lockFile;
        }

        public string JsonFileName { get; }

        public string LockFile { get; }
    }
}
