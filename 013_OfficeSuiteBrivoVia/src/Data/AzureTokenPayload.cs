/*
 * JSON payload carrying a single resource string under the "resource" key.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class AzureTokenPayload
	{
		[JsonPropertyName("resource")]
		public string Resource { get; set; }
	}
}
