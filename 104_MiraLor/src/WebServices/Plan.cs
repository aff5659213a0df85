/*
 * One priced plan from the pricing response. Price and billing period are required; trial period
 * and additional info are optional.
 */
using Newtonsoft.Json;
using System;

namespace MiraLor.WebServices
{
	[Serializable]
	public class Plan
	{
		[JsonProperty(PropertyName = "price", Required = Required.Always)]
		public Price Price { get; set; }

		/// <summary>
		/// An absent or null trialPeriod leaves 0, which HasTrial reads as no trial.
		/// </summary>
		[JsonProperty(PropertyName = "trialPeriod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
		public int TrialPeriod { get; set; }

		[JsonProperty(PropertyName = "additionalInfo", Required = Required.Default)]
		public AdditionalInfo AdditionalInfo { get; set; }

		[JsonProperty(PropertyName = "billingPeriod", Required = Required.Always)]
		public string BillingPeriod { get; set; }
	}
}
