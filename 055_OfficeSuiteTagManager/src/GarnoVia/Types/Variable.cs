/*
 * JSON shape of one container variable: a name, a type, a "parameter" list, and numeric trigger
 * ids under "enablingTriggerId" and "disablingTriggerId". The constructor starts all three lists
 * empty, so they stay non-null when the JSON leaves them out. ToString gives "Var:lang type:v" for
 * the name "lang" and the type "v".
 */
using System;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Types
{
    [Serializable]
    public class Variable
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("parameter")]
        public List<Parameter> Parameters { get; set; }

        [JsonPropertyName("enablingTriggerId")]
        public List<long> EnablingTriggers { get; set; }

        [JsonPropertyName("disablingTriggerId")]
        public List<long> DisablingTriggers { get; set; }

        public Variable()
        {
            Parameters = new List<Parameter>();
            EnablingTriggers = new List<long>();
            DisablingTriggers = new List<long>();
        }

        public override string ToString()
        {
            return "Var:" + Name + " type:" + Type;
        }
    }
}
