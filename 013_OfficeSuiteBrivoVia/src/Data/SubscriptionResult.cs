using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// One of the account's subscriptions: where it came from, its features and its validity.
	/// </summary>
	[Serializable]
	public class SubscriptionResult
	{
		[JsonPropertyName("id")]
		public long Id { get; set; }

		[JsonPropertyName("originId")]
		public string OriginId { get; set; }

		[JsonPropertyName("features")]
		public Dictionary<string, string> Features { get; set; }

		[JsonPropertyName("inTrial")]
		public bool? InTrial { get; set; }

		[JsonPropertyName("validFrom")]
		public long? ValidFrom { get; set; }

		[JsonPropertyName("validTo")]
		public long? ValidTo { get; set; }

		[JsonPropertyName("lastPaymentPayload")]
		public SubscriptionPaymentPayload LastPaymentPayload { get; set; }
	}
}
