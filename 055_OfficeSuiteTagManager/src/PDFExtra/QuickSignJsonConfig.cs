/*
 * Json.NET shape of the quick-sign settings; only isLocked is mandatory.
 */
using Newtonsoft.Json;
using System;

namespace OfficeSuite.TagManager.PDFExtra
{
	[Serializable]
	public class QuickSignJsonConfig
	{
		/// <summary>
		/// Json.NET throws during deserialization if isLocked is missing or null.
		/// </summary>
		[JsonProperty(PropertyName = "isLocked", Required = Required.Always)]
		public bool IsLocked { get; set; }

		[JsonProperty(PropertyName = "abTestGroup", Required = Required.Default)]
		public string ABTestgroup { get; set; }

		/// <summary>
		/// If absent from the JSON, this stays 0.
		/// </summary>
		[JsonProperty(PropertyName = "availableSignatures", Required = Required.Default)]
		public int AvailableSignatures { get; set; }
	}
}
