using System;
using Newtonsoft.Json;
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

    /// <summary>
    /// Request to open a file stream, naming the file and its parent folder.
    /// </summary>
    [Serializable]
    public class FileStreamRequest
    {
        [JsonProperty(PropertyName = "parent")]
        [JsonPropertyName("parent")]
        public FileId Parent { get; set; }

        [JsonProperty(PropertyName = "id")]
        [JsonPropertyName("id")]
        public FileId Id { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonPropertyName("name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        [JsonPropertyName("contentType")]
        public String ContentType { get; set; }
    }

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
