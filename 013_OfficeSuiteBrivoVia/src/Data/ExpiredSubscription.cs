/*
 * JSON description of one ended subscription: its expiration time, account count, flags, origin
 * and the benefit features that expired. FeaturesResult carries an array of these.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ExpiredSubscription
	{
		[JsonPropertyName("expirationTime")]
		public long ExpirationTime { get; set; }

		[JsonPropertyName("numAccounts")]
		public int NumAccounts { get; set; }

		[JsonPropertyName("hasVariableAccounts")]
		public bool HasVariableAccounts { get; set; }

		/// <summary>
		/// Nullable, so a missing or null "wasInTrialPeriod" stays null instead of becoming false.
		/// </summary>
		[JsonPropertyName("wasInTrialPeriod")]
		public bool? WasInTrialPeriod { get; set; }

		[JsonPropertyName("origin")]
		public string Origin { get; set; }

		[JsonPropertyName("userBenefitsExpired")]
		public ExpiredBenefits ExpiredBenefits { get; set; }
	}
}
