using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    /// <summary>
    /// Identifies a file by account and key; Parent chains up through the folders to the nameless root.
    /// </summary>
    [Serializable]
    public class FileId
    {
        [JsonPropertyName("account")]
        public string Account { get; set; }

        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("parent")]
        public FileId Parent { get; set; }
    }

    /// <summary>
    /// A file or folder as the store reports it. Times are Unix timestamps in seconds; MD5 is Base64.
    /// </summary>
    [Serializable]
    public class FileResult : FileId
    {
        [JsonPropertyName("contentType")]
        public string ContentType { get; set; }

        [JsonPropertyName("created")]
        public long Created { get; set; }

        [JsonPropertyName("modified")]
        public long Modified { get; set; }

        [JsonPropertyName("dir")]
        public bool IsDirectory { get; set; }

        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("headRevision")]
        public string HeadRevision { get; set; }

        [JsonPropertyName("md5")]
        public string MD5 { get; set; }

        /// <summary>
        /// The account's write-operation count when this entry was last written.
        /// </summary>
        [JsonPropertyName("writeOpTimestamp")]
        public long? WriteOpTimestamp { get; set; }

        [JsonPropertyName("publiclyShared")]
        public bool PubliclyShared { get; set; }
    }

    /// <summary>
    /// One page of a listing with the cursor for the next page.
    /// </summary>
    [Serializable]
    public class Pager<T>
    {
        [JsonPropertyName("cursor")]
        public string Cursor { get; set; }

        [JsonPropertyName("items")]
        public List<T> Items { get; set; }

        /// <summary>
        /// The server marks the last page with the cursor "stop", in any letter case, as it does for bin pages.
        /// </summary>
        public bool IsLastPageReached() => string.Equals(Cursor, "stop", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Paging request: the cursor from the previous page (null for the first), a sort order and the page size.
    /// </summary>
    [Serializable]
    public class ListOptions
    {
        [JsonPropertyName("cursor")]
        public string Cursor { get; set; }

        [JsonPropertyName("order")]
        public string Order { get; set; }

        [JsonPropertyName("size")]
        public int Size { get; set; }
    }

    [Serializable]
    public class OwnerProfile
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("email")]
        public string Email { get; set; }
    }

    /// <summary>
    /// Result of creating a file stream: the URL that takes the bytes, the file id and the new revision.
    /// </summary>
    [Serializable]
    public class FileStreamCreateResult
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("id")]
        public FileId Id { get; set; }

        [JsonPropertyName("revisionId")]
        public string RevisionId { get; set; }
    }

    /// <summary>
    /// Where a file's content can be read, and the revision found there.
    /// </summary>
    [Serializable]
    public class UrlAndRevisionResult
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("revision")]
        public string Revision { get; set; }
    }
}
