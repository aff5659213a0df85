/*
 * JSON shape of the synchronizer settings: four booleans and two string fields. Booleans missing
 * from the payload stay false.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.Synchronizer;


[Serializable]
public class WpfSynchronizerJsonConfig
{
    [JsonPropertyName("UsePubNub")]
    public bool UsePubNub { get; set; }

    [JsonPropertyName("UseFirebase")]
    public bool UseFirebase { get; set; }
    
    [JsonPropertyName("WebUpgradePlanAvailable")]
    public bool WebUpgradePlanAvailable { get; set; }

    /// <summary>
    /// Reads in_apps_config and is marked obsolete in favour of PlansConfig, which reads
    /// plans_config. Both properties stay bound, so either key still deserializes.
    /// </summary>
    [JsonPropertyName("in_apps_config")]
    [Obsolete("use plans_config instead")]
    public string InApps { get; set; }

    [JsonPropertyName("plans_config")]
    public string PlansConfig { get; set; }
    
    [JsonPropertyName("IsTrialEnabled")]
    public bool IsTrialEnabled { get; set; }
}
