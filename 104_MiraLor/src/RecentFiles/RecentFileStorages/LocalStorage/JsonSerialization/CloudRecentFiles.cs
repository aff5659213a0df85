using System.Collections.Generic;
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization
{
    /// <summary>
    /// The first page of the account's cloud recents as last fetched, kept with the server's
    /// change stamp so that a later fetch can tell whether anything changed.
    /// </summary>
    public class CloudRecentFiles
    {
        public long? Changed { get; set; }

        public string Cursor { get; set; }

        public List<CloudRecentFile> Files { get; set; } = new List<CloudRecentFile>();
    }

    public class CloudRecentFile
    {
        public CloudFile File { get; set; }

        /// <summary>
        /// When the file was last used, as a Unix timestamp.
        /// </summary>
        public long Date { get; set; }

        public bool Favorite { get; set; }
    }

    /// <summary>
    /// The first page of the account's cloud favourites as last fetched, with its change stamp.
    /// </summary>
    public class CloudFavoriteFiles
    {
        public long? Changed { get; set; }

        public string Cursor { get; set; }

        public List<CloudFavoriteFile> Files { get; set; } = new List<CloudFavoriteFile>();
    }

    public class CloudFavoriteFile
    {
        public CloudFile File { get; set; }
    }
}
