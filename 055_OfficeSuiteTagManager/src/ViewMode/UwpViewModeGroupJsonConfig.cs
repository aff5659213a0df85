/*
 * Binds the settings string to the "ViewModeSettings_UWP" key when Newtonsoft.Json serializes or
 * deserializes this class.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.ViewMode
{
    [Serializable]
    public class UwpViewModeGroupJsonConfig : IViewModeGroupJsonConfig
    {
        [JsonProperty(PropertyName = "ViewModeSettings_UWP")]
        public string ViewModeSettings { get; set; }
    }
}
