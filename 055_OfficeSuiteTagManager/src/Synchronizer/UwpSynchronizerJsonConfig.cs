/*
 * JSON shape of synchronizer settings: two boolean switches, plan data carried as a single string,
 * and the web-upgrade flag. Missing keys leave defaults.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.Synchronizer
{
	[Serializable]
	public class UwpSynchronizerJsonConfig
	{
		[JsonProperty(PropertyName = "UsePubNub")]
		public bool UsePubNub { get; set; }

		[JsonProperty(PropertyName = "UseFirebase")]
		public bool UseFirebase { get; set; }

		/// <summary>
		/// Marked obsolete in favor of plans_config. Both keys are still read when present.
		/// </summary>
		[JsonProperty(PropertyName = "in_apps_config")]
		[Obsolete("use plans_config instead")]
		public string InApps { get; set; }

		[JsonProperty(PropertyName = "plans_config")]
		public string PlansConfig { get; set; }

		[JsonProperty(PropertyName = "WebUpgradePlanAvailable")]
		public bool WebUpgradePlanAvailable { get; set; }
	}
}
