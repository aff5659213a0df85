/*
 * Holds the mail translation settings read from JSON. None of the keys is marked required, so
 * absent keys leave ApiKey null and both limits 0.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.Mail
{
    [Serializable]
    public class MailTranslationsJsonConfig
    {
        [JsonProperty(PropertyName = "ApiKey")]
        public string ApiKey { get; set; }

        [JsonProperty(PropertyName = "MaxSymbolsPerMail")]
        public int MaxSymbolsPerMail { get; set; }

        [JsonProperty(PropertyName = "MaxSymbolsPerUser")]
        public int MaxSymbolsPerUser { get; set; }
    }
}
