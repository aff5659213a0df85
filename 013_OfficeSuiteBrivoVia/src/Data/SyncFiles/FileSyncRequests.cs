using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.SyncFiles
{
    /// <summary>
    /// A sync call's result with the account's write-operation count after the call.
    /// </summary>
    [Serializable]
    public class FileSyncResult<T>
    {
        [JsonPropertyName("result")]
        public T Result { get; set; }

        [JsonPropertyName("writeOpsCount")]
        public long WriteOpsCount { get; set; }
    }

    /// <summary>
    /// A file id with the write-operation timestamp that the client last saw; the server refuses the
    /// call when the file was written since.
    /// </summary>
    [Serializable]
    public class FileSyncId : FileId
    {
        [JsonPropertyName("expectedWriteOpTimestamp")]
        public long? ExpectedWriteOpTimestamp { get; set; }
    }

    /// <summary>
    /// Creates an upload stream for a new file (Parent and Name) or a new revision of a file (Id).
    /// </summary>
    [Serializable]
    public class StreamCreateSyncRequest
    {
        [JsonPropertyName("id")]
        public FileId Id { get; set; }

        [JsonPropertyName("parent")]
        public FileId Parent { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("session")]
        public string Session { get; set; }

        [JsonPropertyName("contentType")]
        public string ContentType { get; set; }

        [JsonPropertyName("size")]
        public long FileSize { get; set; }

        [JsonPropertyName("expectedWriteOpTimestamp")]
        public long? ExpectedWriteOpTimestamp { get; set; }

        [JsonPropertyName("strategy")]
        public DeduplicateStrategy Strategy { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("revsGen")]
        public bool RevsGen { get; set; }
    }

    [Serializable]
    public class StreamCommitRequest
    {
        [JsonPropertyName("id")]
        public FileId Id { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("revision")]
        public string Revision { get; set; }

        [JsonPropertyName("expectedWriteOpTimestamp")]
        public long? ExpectedWriteOpTimestamp { get; set; }
    }

    [Serializable]
    public class MkDirRequest
    {
        [JsonPropertyName("parent")]
        public FileId Parent { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("strategy")]
        public DeduplicateStrategy Strategy { get; set; }
    }

    [Serializable]
    public class FileRenameRequest
    {
        [JsonPropertyName("id")]
        public FileSyncId Id { get; set; }

        [JsonPropertyName("newName")]
        public string NewName { get; set; }

        [JsonPropertyName("strategy")]
        public DeduplicateStrategy Strategy { get; set; }
    }

    [Serializable]
    public class MoveToRequest
    {
        [JsonPropertyName("source")]
        public FileSyncId Source { get; set; }

        [JsonPropertyName("destination")]
        public FileId Destination { get; set; }

        [JsonPropertyName("strategy")]
        public DeduplicateStrategy Strategy { get; set; }
    }

    [Serializable]
    public class CopyRequest
    {
        [JsonPropertyName("source")]
        public FileSyncId Source { get; set; }

        [JsonPropertyName("destination")]
        public FileId Destination { get; set; }

        [JsonPropertyName("destinationName")]
        public string DestinationName { get; set; }

        [JsonPropertyName("strategy")]
        public ResolveConflicts Strategy { get; set; }
    }

    [Serializable]
    public class QuickFileRequest
    {
        [JsonPropertyName("parent")]
        public FileId Parent { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("content")]
        public string Content { get; set; }
    }

    [Serializable]
    public class FileDeleteRequest
    {
        [JsonPropertyName("id")]
        public FileSyncId Id { get; set; }
    }

    [Serializable]
    public class UrlAndRevisionAdvRequest
    {
        [JsonPropertyName("id")]
        public FileSyncId Id { get; set; }

        [JsonPropertyName("type")]
        public DataType Type { get; set; }
    }
}
