/*
 * JSON shape of one container trigger: a numeric "triggerId", a name, a type and a "filter" list.
 * The constructor starts Filters empty, so it stays non-null when the JSON omits "filter".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Types
{
    [Serializable]
    public class Trigger
    {
        [JsonPropertyName("triggerId")]
        public long Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("filter")]
        public List<Filter> Filters { get; set; }

        public Trigger()
        {
            Filters = new List<Filter>();
        }

        public override string ToString()
            => "Trigger " + Name;
    }
}
