/*
 * Maps the three plan entries of a pricing JSON object; Required.Always makes Json.NET
 * deserialization fail if any key is missing.
 */
using System;
using Newtonsoft.Json;

namespace MiraLor.WebServices
{
    [Serializable]
    public class Plans
    {
        [JsonProperty("personal", Required = Required.Always)]
        public Plan Personal { get; set; }

        [JsonProperty("family", Required = Required.Always)]
        public Plan Family { get; set; }

        /// <summary>
        /// The JSON key "home" maps to HomeAndBusiness.
        /// </summary>
        [JsonProperty("home", Required = Required.Always)]
        public Plan HomeAndBusiness { get; set; }
    }
}
