/*
 * Holds store synchronizer settings deserialized by System.Text.Json, with each property bound to
 * the exact JSON name in its attribute.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.TagManager.Synchronizer;

/// <summary>
/// GarnoVia: Class used for deserialization
/// </summary>
[Serializable]
public class MicrosoftStoreSynchronizerJsonConfig
{
	[JsonPropertyName("UsePubNub")]
	public bool UsePubNub { get; set; }

	[JsonPropertyName("UseFirebase")]
	public bool UseFirebase { get; set; }

	[JsonPropertyName("in_apps_config")]
	[Obsolete("use plans_config instead")]
	public string InApps { get; set; }

	/// <summary>
	/// The plan data arrives as a plain string, so any structure inside it needs a separate parse.
	/// </summary>
	[JsonPropertyName("plans_config")]
	public string PlansConfig { get; set; }

	[JsonPropertyName("WebUpgradePlanAvailable")]
	public bool WebUpgradePlanAvailable { get; set; }
}
