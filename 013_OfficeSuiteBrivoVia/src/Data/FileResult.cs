using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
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

        /// <summary>
        /// The access that the public link gives: "read", "write" or none (ShareAccessFactory reads it).
        /// </summary>
        [JsonPropertyName("publicAccess")]
        public string PublicAccess { get; set; }

        [JsonPropertyName("shareInformation")]
        public ShareInformation ShareInformation { get; set; }
    }

    /// <summary>
    /// How a file is shared: whether it is, and its public link when it has one.
    /// </summary>
    [Serializable]
    public class ShareInformation
    {
        [JsonPropertyName("isShared")]
        public bool IsShared { get; set; }

        [JsonPropertyName("publicShareLink")]
        public string PublicShareLink { get; set; }
    }

    /// <summary>
    /// One page of a listing with the cursor for the next page.
    /// </summary>
    [Serializable]
    public class Pager<T> : IPager<T>
    {
        [JsonPropertyName("cursor")]
        public string Cursor { get; set; }

        [JsonPropertyName("items")]
        public List<T> Items { get; set; }

        /// <summary>
        /// The server marks the last page with the cursor "stop", in any letter case, as it does for bin pages.
        /// </summary>
        public bool IsLastPageReached() => string.Equals(Cursor, "stop", StringComparison.OrdinalIgnoreCase);

        IEnumerable<T> IPager<T>.Items => Items;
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
