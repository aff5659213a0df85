/*
 * JSON snapshot of an account's plan and entitlements: status, plan names, feature maps, storage
 * and upload limits, bin purge period, device display counts, and arrays of expiring, expired and
 * full-slot subscriptions. ExtendedFeaturesResult nests one of these for the user and one for each
 * key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class FeaturesResult
	{
		[JsonPropertyName("status")]
		public string Status { get; set; }

		/// <summary>
		/// Nullable, so a missing or null "expires" remains null rather than 0.
		/// </summary>
		[JsonPropertyName("expires")]
		public long? Expires { get; set; }

		[JsonPropertyName("pricingPlanName")]
		public string PricingPlanName { get; set; }

		[JsonPropertyName("pricingPlanShortTitle")]
		public string PricingPlanShortTitle { get; set; }

		[JsonPropertyName("features")]
		public Dictionary<string, string> Features { get; set; }

		[JsonPropertyName("storageSize")]
		public long StorageSize { get; set; }

		[JsonPropertyName("storageTitle")]
		public string StorageTitle { get; set; }

		[JsonPropertyName("storageTier")]
		public int StorageTier { get; set; }

		[JsonPropertyName("available")]
		public Dictionary<string, string> Available { get; set; }

		[JsonPropertyName("binPurgePeriod")]
		public long BinPurgePeriod { get; set; }

		[JsonPropertyName("expiringSubscriptions")]
		public ExpiringSubscription[] ExpiringSubscriptions { get; set; }

		[JsonPropertyName("expiredSubscriptions")]
		public ExpiredSubscription[] ExpiredSubscriptions { get; set; }

		[JsonPropertyName("uploadFileSizeLimit")]
		public long UploadFileSizeLimit { get; set; }

		/// <summary>
		/// Nullable, so it stays null when "numberOfAccounts" is absent or null.
		/// </summary>
		[JsonPropertyName("numberOfAccounts")]
		public int? NumberOfAccounts { get; set; }

		[JsonPropertyName("displayNumDevices")]
		public NumDevices NumDevices { get; set; }

		/// <summary>
		/// Unsigned and nullable, so a negative JSON number fails deserialization, while an absent
		/// value gives null.
		/// </summary>
		[JsonPropertyName("defaultValidity")]
		public uint? DefaultValidity { get; set; }

		[JsonPropertyName("subscriptionsWithFullSlots")]
		public FullSlotsSubscription[] SubscriptionsWithFullSlots { get; set; }


	}
}
