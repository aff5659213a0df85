/*
 * Shapes the container JSON for System.Text.Json: the root holds one "containerVersion" object
 * with the container id, numeric version id, name, and its trigger and variable lists, which the
 * Trigger and Variable types map.
 */
using System;
using OfficeSuite.TagManager.GarnoVia.Types;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Serialization
{
    [Serializable]
    public class TagManagerConfigFullJson
    {
        [JsonPropertyName("containerVersion")]
        public TagManagerConfigJson ContainerVersion { get; set; }
    }

    [Serializable]
    public class TagManagerConfigJson
    {
        [JsonPropertyName("containerId")]
        public string ContainerId { get; set; }

        /// <summary>
        /// Read as a 64-bit number, so the JSON must carry a number here, not a quoted string,
        /// unless the serializer options allow that.
        /// </summary>
        [JsonPropertyName("containerVersionId")]
        public long ContainerVersionId { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("trigger")]
        public List<Trigger> Trigger { get; set; }

        [JsonPropertyName("variable")]
        public List<Variable> Variable { get; set; }
    }
}
