using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    /// <summary>
    /// The account's storage: bytes used and the quota.
    /// </summary>
    [Serializable]
    public class StorageResult
    {
        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("maximum")]
        public long Maximum { get; set; }
    }

    // The results and requests below are named by IFiles, whose calls that take them have no caller in the
    // build yet: their members come with those callers.

    [Serializable]
    public class FileVersion { }

    [Serializable]
    public class FileStreamRequest { }

    [Serializable]
    public class RecentFileResult { }

    [Serializable]
    public class FavoriteFileResult { }

    [Serializable]
    public class SharedFileResult { }

    [Serializable]
    public class ListSharedFilesRequest { }

    [Serializable]
    public class MakeFavoriteResult { }

    [Serializable]
    public class UrlAndRevision { }

    [Serializable]
    public class UrlRevisionAndSession { }

    [Serializable]
    public class ChangedListPager<T> : Pager<T> { }
}
