/*
 * JSON shape of an in-app entry. No property is required, so missing booleans come through as
 * false.
 */
using System;
using Newtonsoft.Json;

namespace OfficeSuite.TagManager.StoreInApp
{
	[Serializable]
	public class UwpInAppDataJson
	{
		[JsonProperty("Type")]
		public string Type { get; set; }

		[JsonProperty("InApp")]
		public string InApp { get; set; }

		[JsonProperty("IsHighlighted")]
		public bool IsHighlighted { get; set; }

		[JsonProperty("IsSelected")]
		public bool IsSelected { get; set; }
	}
}
