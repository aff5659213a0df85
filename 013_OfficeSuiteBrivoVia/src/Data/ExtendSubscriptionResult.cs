/*
 * JSON result of a subscription extension, holding only a success flag.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class ExtendSubscriptionResult
	{
		[JsonPropertyName("success")]
		public bool Success { get; set; }
	}
}
