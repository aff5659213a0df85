/*
 * Same shape as the UWP class, but Newtonsoft.Json reads and writes the value under
 * "ViewModeSettings_WPF".
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.ViewMode
{
    [Serializable]
    public class WpfViewModeGroupJsonConfig : IViewModeGroupJsonConfig
    {
        [JsonProperty(PropertyName = "ViewModeSettings_WPF")]
        public string ViewModeSettings { get; set; }
    }
}
