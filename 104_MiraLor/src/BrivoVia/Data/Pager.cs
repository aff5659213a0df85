/*
 * Holds one page of file entries from the JSON "items" array plus a cursor; unlike BinPagedResult,
 * it derives no end-of-list flag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class Pager
    {
        [JsonProperty(PropertyName = "cursor")]
        public string Cursor { get; set; }
        [JsonProperty(PropertyName = "items")]
        public List<FileResult> FileInfos { get; set; }
    }
}
