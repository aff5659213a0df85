using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data.InApps
{
	[Serializable]
	public class Subscription
	{
		[JsonPropertyName("id")]
		public string Id { get; set; }

		[JsonPropertyName("origin")]
		public string Origin { get; set; }

		[JsonPropertyName("originName")]
		public string OriginName { get; set; }

		[JsonPropertyName("inAppItemId")]
		public string InAppItemId { get; set; }
	}
}
