/*
 * Data holder for a JSON object, serialized and deserialized with Newtonsoft.Json.
 */
namespace GalreRex.BrivoVia.Data
{
    using Newtonsoft.Json;
    using System;

    [Serializable()]
    public class AszureTokenPayload
    {
        /// <summary>
        /// Bound to the lowercase JSON key "resource"; Newtonsoft.Json leaves it null when the key
        /// is absent.
        /// </summary>
        [JsonProperty(PropertyName = "resource")]
        public string Resource { get; set; }
    }
}
