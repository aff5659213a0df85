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

    /// <summary>
    /// One stored version of a file, as list-revisions reports it; Modified is a Unix timestamp in seconds.
    /// </summary>
    [Serializable]
    public class FileVersion
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("modified")]
        public long Modified { get; set; }

        [JsonPropertyName("size")]
        public long Size { get; set; }
    }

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
        public DataType Type { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonPropertyName("name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        [JsonPropertyName("contentType")]
        public String ContentType { get; set; }

        [JsonProperty(PropertyName = "strategy")]
        [JsonPropertyName("strategy")]
        public DeduplicateStrategy Strategy { get; set; }

        [JsonProperty(PropertyName = "revsGen")]
        [JsonPropertyName("revsGen")]
        public bool RevsGen { get; set; }

        [JsonProperty(PropertyName = "recentMetadata")]
        [JsonPropertyName("recentMetadata")]
        public System.Collections.Generic.Dictionary<string, string> RecentMetadata { get; set; }
    }

    /// <summary>
    /// A file in the account's recents, with when it was last used (a Unix timestamp).
    /// </summary>
    [Serializable]
    public class RecentFileResult
    {
        [JsonProperty(PropertyName = "result")]
        [JsonPropertyName("result")]
        public FileResult Result { get; set; }

        [JsonProperty(PropertyName = "date")]
        [JsonPropertyName("date")]
        public long Date { get; set; }
    }

    /// <summary>
    /// A file in the account's favourites.
    /// </summary>
    [Serializable]
    public class FavoriteFileResult
    {
        [JsonProperty(PropertyName = "result")]
        [JsonPropertyName("result")]
        public FileResult Result { get; set; }
    }

    /// <summary>
    /// A file shared with the user: when it was shared and by whom.
    /// </summary>
    [Serializable]
    public class SharedFileResult : FileResult
    {
        [JsonProperty(PropertyName = "sharedWithMeDate")]
        [JsonPropertyName("sharedWithMeDate")]
        public long? SharedWithMeDate { get; set; }

        [JsonProperty(PropertyName = "owner")]
        [JsonPropertyName("owner")]
        public FileOwner Owner { get; set; }
    }

    /// <summary>
    /// The account that owns a shared file, by its name and e-mail.
    /// </summary>
    [Serializable]
    public class FileOwner
    {
        [JsonProperty(PropertyName = "name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "email")]
        [JsonPropertyName("email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// A page of the files shared with the user: which page and how many, and whether folders,
    /// files or both.
    /// </summary>
    [Serializable]
    public class ListSharedFilesRequest
    {
        [JsonProperty(PropertyName = "options")]
        [JsonPropertyName("options")]
        public ListOptions Options { get; set; }

        [JsonProperty(PropertyName = "dirsOrFiles")]
        [JsonPropertyName("dirsOrFiles")]
        public DirsOrFiles DirsOrFiles { get; set; }

        [JsonProperty(PropertyName = "sortOrder")]
        [JsonPropertyName("sortOrder")]
        public SortOrder SortOrder { get; set; }

        [JsonProperty(PropertyName = "filter")]
        [JsonPropertyName("filter")]
        public Filter Filter { get; set; }
    }

    /// <summary>
    /// The order of a listing: by which field, in which direction.
    /// </summary>
    [Serializable]
    public class SortOrder
    {
        [JsonProperty(PropertyName = "direction")]
        [JsonPropertyName("direction")]
        public SortDirection Direction { get; set; }

        [JsonProperty(PropertyName = "sort")]
        [JsonPropertyName("sort")]
        public SortNames Sort { get; set; }
    }

    /// <summary>
    /// Limits a listing to the files whose names end with one of the suffixes (extensions, with their dot).
    /// </summary>
    [Serializable]
    public class Filter
    {
        [JsonProperty(PropertyName = "suffixes")]
        [JsonPropertyName("suffixes")]
        public System.Collections.Generic.List<string> Suffixes { get; set; }
    }

    [Serializable]
    public class MakeFavoriteResult { }

    /// <summary>
    /// Where a file's revision can be downloaded.
    /// </summary>
    [Serializable]
    public class UrlAndRevision
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("revision")]
        public string Revision { get; set; }
    }

    /// <summary>
    /// Where a file's revision can be downloaded, with the collaboration session started on it.
    /// </summary>
    [Serializable]
    public class UrlRevisionAndSession
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("revision")]
        public string Revision { get; set; }

        [JsonPropertyName("session")]
        public string Session { get; set; }

        [JsonPropertyName("collabModelVersion")]
        public int CollabModelVersion { get; set; }

        [JsonPropertyName("shareAccess")]
        public string ShareAccess { get; set; }

        [JsonPropertyName("operations")]
        public int Operations { get; set; }
    }

    /// <summary>
    /// A page of a listing with the list's change stamp, which stays the same while the list does.
    /// </summary>
    [Serializable]
    public class ChangedListPager<T> : Pager<T>
    {
        [JsonProperty(PropertyName = "changed")]
        [JsonPropertyName("changed")]
        public long? Changed { get; set; }
    }
}
