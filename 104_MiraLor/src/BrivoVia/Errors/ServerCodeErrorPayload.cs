using Newtonsoft.Json;

namespace MiraLor.BrivoVia.Errors
{
    /// <summary>
    /// The details the account service sends with some error codes: for a key already used, the
    /// account that used it.
    /// </summary>
    public class ServerCodeErrorPayload
    {
        [JsonProperty("consumedBy")]
        public string ConsumedBy { get; set; }
    }
}
