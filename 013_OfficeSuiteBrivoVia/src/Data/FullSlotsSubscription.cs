using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// A subscription whose device slots are all taken.
	/// </summary>
	[Serializable]
	public class FullSlotsSubscription
	{
		[JsonPropertyName("id")]
		public string Id { get; set; }
	}
}
