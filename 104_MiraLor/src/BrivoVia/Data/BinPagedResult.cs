/*
 * Defines JSON-mapped result types for blob listings, file details, subscription creation and file
 * entries. BinPagedResult carries one page of blobs plus a cursor, and setting the cursor
 * recomputes EndOfList, so a caller can keep requesting pages until the server returns the "stop"
 * cursor. FileDetails refers to another FileDetails through Parent and to an OwnerProfile. Times
 * and sizes arrive as plain longs, except CreateSubscriptionWithKeyResult.Created, which is a
 * string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class BinPagedResult
    {
        [JsonProperty(PropertyName = "blobs")]
        public List<Blob> Blobs { get; set; }

        [JsonIgnore]
        private String _cursor;

        [JsonProperty(PropertyName = "cursor")]
        public String Cursor
        {
            get
            {
                return _cursor;
            }
            set
            {
                _cursor = value;
                // The comparison ignores case, so "STOP" or "Stop" also ends the list, and a null
                // cursor leaves EndOfList false.
                EndOfList = String.Equals(_cursor , "stop", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Not serialized and set only by the Cursor setter; if the JSON has no cursor field, the
        /// setter never runs and EndOfList stays false.
        /// </summary>
        [JsonIgnore]
        public bool EndOfList { get; private set; }
               
    }

    [Serializable]
    public class FileDetails
    {
        [JsonProperty(PropertyName = "account")]
        public String Account { get; set; }

        [JsonProperty(PropertyName = "key")]
        public String Key { get; set; }

        [JsonProperty(PropertyName = "name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        public String ContentType { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        /// <summary>
        /// Parent is another FileDetails, so the JSON can nest a chain of ancestors as deep as the
        /// payload goes.
        /// </summary>
        [JsonProperty(PropertyName = "parent")]
        public FileDetails Parent { get; set; }

        [JsonProperty(PropertyName = "size")]
        public long Size { get; set; }

        [JsonProperty(PropertyName = "ownerProfile")]
        public OwnerProfile OwnerProfile { get; set; }

        [JsonProperty(PropertyName = "publiclyShared")]
        public Boolean PubliclyShared { get; set; }
    }

    [Serializable]
    public class CreateSubscriptionWithKeyResult
    {
        [JsonProperty(PropertyName = "created")]
        public String Created { get; set; }
    }

    [Serializable]
    public class FileResult
    {
        [JsonProperty(PropertyName = "key")]
        public String Key { get; set; }

        /// <summary>
        /// Account has no JsonProperty attribute, so Newtonsoft writes it under its C# name
        /// "Account".
        /// </summary>
        public String Account { get; set; }


        [JsonProperty(PropertyName = "name")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "contentType")]
        public String ContentType { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "modified")]
        public long Modified { get; set; }

        [JsonProperty(PropertyName = "dir")]
        public Boolean IsDirectory { get; set; }

        [JsonProperty(PropertyName = "publiclyShared")]
        public Boolean PubliclyShared { get; set; }
    }
}
