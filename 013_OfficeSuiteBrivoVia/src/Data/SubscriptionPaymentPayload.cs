using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// What the service keeps of a subscription's last payment: the email the buyer gave the cart.
	/// </summary>
	[Serializable]
	public class SubscriptionPaymentPayload
	{
		[JsonPropertyName("customerEmail")]
		public string CustomerEmail { get; set; }
	}
}
