using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
    /// <summary>
    /// The in-app ids of the consumable packs whose settings are asked for.
    /// </summary>
    [Serializable]
    public class ConsumableSettingsRequest
    {
        [JsonPropertyName("inAppIds")]
        public IEnumerable<string> InAppIds { get; set; }
    }

    /// <summary>
    /// What each consumable pack gives, by its in-app id.
    /// </summary>
    [Serializable]
    public class ConsumableSettings
    {
        [JsonPropertyName("inAppItems")]
        public Dictionary<string, ConsumableInAppSettings> InAppItems { get; set; }
    }

    /// <summary>
    /// The units one pack gives, by consumable id ("text_ai", "torlatix").
    /// </summary>
    [Serializable]
    public class ConsumableInAppSettings
    {
        [JsonPropertyName("unitsResultMap")]
        public Dictionary<string, ConsumableUnits> UnitsResultMap { get; set; }
    }

    [Serializable]
    public class ConsumableUnits
    {
        [JsonPropertyName("unitsInPeriod")]
        public long UnitsInPeriod { get; set; }
    }
}
