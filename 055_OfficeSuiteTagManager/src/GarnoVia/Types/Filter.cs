/*
 * JSON-bound filter made of a type string and a list of Parameter entries. The constructor starts
 * Parameters as an empty list, so a payload without a parameter field leaves it empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Types
{
    [Serializable]
    public class Filter
    {
        public Filter()
        {
            Parameters = new List<Parameter>();
        }

        [JsonPropertyName("type")]
        public string Type { get; set; }
        [JsonPropertyName("parameter")]
        public List<Parameter> Parameters { get; set; }
    }
}
