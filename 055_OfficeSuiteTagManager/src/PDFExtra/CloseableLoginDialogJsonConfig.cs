/*
 * Json.NET model of the flag; deserialization throws if isCloseable is missing.
 */
using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PDFExtra
{
    [Serializable]
    public class CloseableLoginDialogJsonConfig
    {
        [JsonProperty("isCloseable", Required = Required.Always)]
        public bool IsCloseable { get; set; }
    }
}
