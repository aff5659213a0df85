/*
 * JSON wrapper around a string-to-string feature map read from the "features" key.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class BenefitsAfterExpiration
	{
		[JsonPropertyName("features")]
		public Dictionary<string, string> Features { get; set; }
	}
}
