/*
 * A type, key and value triple bound to the JSON fields of the same names. The parameterless
 * constructor is the one the deserializer uses.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Types
{
    [Serializable]
    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string type, string key, string value)
        {
            this.Type = type;
            this.Key = key;
            this.Value = value;
        }

        [JsonPropertyName("type")]
        public string Type { get; set; }
        [JsonPropertyName("key")]
        public string Key { get; set; }
        [JsonPropertyName("value")]
        public string Value { get; set; }

        /// <summary>
        /// Example: new Parameter("t", "k", "v") prints Param t k = v.
        /// </summary>
        public override string ToString()
        {
            return $"Param {Type} {Key} = {Value}";
        }
    }
}
