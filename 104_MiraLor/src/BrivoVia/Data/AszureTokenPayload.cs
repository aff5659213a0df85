/*
 * Holds the single "resource" value mapped to and from JSON by Newtonsoft.
 */
using Newtonsoft.Json;
using System;
using System.Web;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    public class AszureTokenPayload
    {
        [JsonProperty(PropertyName = "resource")]
        public string Resource { get; set; }
    }
}
