using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// Result of creating a subscription with a key; the time fields stay as server strings and are
	/// not parsed.
	/// </summary>
	[Serializable]
	public class CreateSubscriptionWithKeyResult
	{
		/// <summary>
		/// Subscription name.
		/// </summary>
		[JsonPropertyName("pricingPlanTitle")]
		public string PricingPlanTitle { get; set; }

		/// <summary>
		/// Start time in UTC format.
		/// </summary>
		[JsonPropertyName("created")]
		public string Created { get; set; }

		/// <summary>
		/// Validity start time in UTC format.
		/// </summary>
		[JsonPropertyName("validFrom")]
		public string ValidFrom { get; set; }

		/// <summary>
		/// Expiration time in UTC format.
		/// </summary>
		[JsonPropertyName("validTo")]
		public string ValidTo { get; set; }

		/// <summary>
		/// Features included non-hidden, non-restricted in the subscription.
		/// </summary>
		[JsonPropertyName("features")]
		public Dictionary<string, string> Features { get; set; }


		/// <summary>
		/// Custom metadata passed to ms connect
		/// </summary>
		[JsonPropertyName("metadata")]
		public Dictionary<string, string> Metadata { get; set; }
	}
}
