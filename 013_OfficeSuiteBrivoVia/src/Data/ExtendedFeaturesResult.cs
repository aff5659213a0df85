/*
 * Combines the user's own FeaturesResult with per-key FeaturesResult entries, looked up by string,
 * and a list of subscription results.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ExtendedFeaturesResult
	{
		[JsonPropertyName("user")]
		public FeaturesResult UserFeatures { get; set; }

		[JsonPropertyName("keys")]
		public Dictionary<string, FeaturesResult> Keys { get; set; }

		[JsonPropertyName("subscriptions")]
		public List<SubscriptionResult> Subscriptions { get; set; }
	}
}
