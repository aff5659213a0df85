/*
 * JSON description of a subscription nearing its end, shaped like ExpiredSubscription but holding
 * the benefits that remain after expiration and an auto-renew eligibility flag.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ExpiringSubscription
	{
		[JsonPropertyName("expirationTime")]
		public long ExpirationTime { get; set; }

		[JsonPropertyName("numAccounts")]
		public int NumAccounts { get; set; }

		[JsonPropertyName("hasVariableAccounts")]
		public bool HasVariableAccounts { get; set; }

		[JsonPropertyName("userBenefitsAfterExpiration")]
		public BenefitsAfterExpiration UserBenefitsAfterExpiration { get; set; }

		/// <summary>
		/// Nullable, so an absent "inTrialPeriod" stays distinguishable from false.
		/// </summary>
		[JsonPropertyName("inTrialPeriod")]
		public bool? InTrialPeriod { get; set; }

		[JsonPropertyName("origin")]
		public string Origin { get; set; }

		[JsonPropertyName("enableAutoRenewEligible")]
		public bool EnableAutoRenewEligible { get; set; }

	}
}
