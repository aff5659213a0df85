/*
 * Describes the JSON answer to creating a file stream: the URL and method to use, the file's
 * FileId, a revision id and a chunk value held as a long.
 */
using Newtonsoft.Json;
using System;
using System.Web;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class FileStreamCreateResult
    {
        [JsonProperty(PropertyName = "url")]
        public String Url { get; set; }

        [JsonProperty(PropertyName = "id")]
        public FileId Id { get; set; }

        [JsonProperty(PropertyName = "revisionId")]
        public String RevisionId { get; set; }

        [JsonProperty(PropertyName = "chunk")]
        public long Chunk { get; set; }

        [JsonProperty(PropertyName = "method")]
        public String Method { get; set; }
    }
}
