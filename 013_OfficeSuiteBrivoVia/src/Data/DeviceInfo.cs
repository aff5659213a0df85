/*
 * JSON model of a device's type string and its user-facing display name.
 */
using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	[Serializable]
	public class DeviceInfo
	{
		[JsonPropertyName("deviceType")]
		public string DeviceType { get; set; }

		[JsonPropertyName("userFriendlyName")]
		public string UserFriendlyName { get; set; }
	}
}
