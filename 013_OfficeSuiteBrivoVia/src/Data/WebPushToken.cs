using System;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Data
{
	/// <summary>
	/// The device's web push subscription, as the account service's save-device-info takes it: the
	/// endpoint with its token, the keys the service encrypts with, and their encoding.
	/// </summary>
	[Serializable]
	public class WebPushToken
	{
		[JsonPropertyName("endpointUrlWithToken")]
		public string EndpointUrlWithToken { get; set; }

		[JsonPropertyName("userAuthBase64")]
		public string UserAuthBase64 { get; set; }

		[JsonPropertyName("userPublicKeyBase64")]
		public string UserPublicKeyBase64 { get; set; }

		[JsonPropertyName("encoding")]
		public string Encoding { get; set; }
	}

	/// <summary>
	/// The save-device-info payload of a web push subscription: the subscription as a JSON string.
	/// </summary>
	[Serializable]
	public class WebPushPayload
	{
		[JsonPropertyName("webPushToken")]
		public string WebPushToken { get; set; }
	}
}
