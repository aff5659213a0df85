using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.InApps
{
	/// <summary>
	/// What the service can offer for one in-app item: its status (see StatusConstants) and the
	/// subscriptions it would replace.
	/// </summary>
	[Serializable]
	public class InAppStatus
	{
		[JsonPropertyName("status")]
		public string Status { get; set; }

		[JsonPropertyName("subscriptions")]
		public Subscription[] Subscriptions { get; set; }
	}
}
