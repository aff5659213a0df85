/*
 * Deserialized JSON response whose "items" array holds the returned account device info entries.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class AccountDeviceInfoResponse
	{
		[JsonPropertyName("items")]
		public IEnumerable<AccountDeviceInfo> ResponseItems { get; set; }
	}
}
