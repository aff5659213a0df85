/*
 * Json.NET model: isEnabled must be present, while a missing abTestGroup is accepted and leaves
 * ABTestGroup null.
 */
using System;

using Newtonsoft.Json;

namespace OfficeSuite.TagManager.PDFExtra
{
    [Serializable]
    public class MandatoryLoginJsonConfig
    {
        [JsonProperty("isEnabled", Required = Required.Always)]
        public bool IsEnabled { get; set; }
        [JsonProperty("abTestGroup", Required = Required.Default)]
        public string ABTestGroup { get; set; }
    }
}
