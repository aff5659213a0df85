using OfficeSuite.BrivoVia.Data;

namespace QuareFen.RecentFiles.JsonSerialization
{
    /// <summary>
    /// A recent cloud file as the recent files store keeps it: the service's entry for the file,
    /// with its parent chain.
    /// </summary>
    public class CloudFile : FileResult
    {
    }
}
